using UnityEngine;

/// <summary>
/// Sends the shot ball forward at its speed.
/// </summary>
public class BallMovement : MonoBehaviour
{
    public float speed;

    void Start()
    {
        GetComponent<Rigidbody>().velocity = transform.forward * speed;
    }
}

/*
 * Draws a green 2.5-unit wire sphere in the Scene view only while visible is false.
 */
using UnityEngine;

public class CircleGizmo : MonoBehaviour
{
    [SerializeField] private bool visible;

    void OnDrawGizmos()
    {
        if (visible == false)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(transform.position, 2.5f);
        }
    }
}

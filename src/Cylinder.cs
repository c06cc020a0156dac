/*
 * A ball leaving this trigger gets Rigidbody mass 5 and has all constraints lifted.
 */
using UnityEngine;

public class Cylinder : MonoBehaviour
{

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "ball")
        {
            other.GetComponent<Rigidbody>().mass = 5;
            other.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
        }
    }
}

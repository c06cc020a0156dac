/*
 * Deactivates the GameObject this component is attached to when called.
 */
using UnityEngine;

public class DisableGameObject : MonoBehaviour 
{

    public void DisableThisExactGameObject()
    {
        gameObject.SetActive(false);
    }

}

/*
 * At Start, each instance gives its own material a random colour from colors.
 */
using UnityEngine;


public class Field : MonoBehaviour 
{

    private Renderer rend;
    public Color[] colors = new Color[3];

    private void Start()
    {
        rend = GetComponent<Renderer>();
        rend.material.color = colors[Random.Range(0, colors.Length)];
    }



}

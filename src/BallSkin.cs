/*
 * Hides every ball model, then shows only the one at the index saved under equippedBall.
 */
using UnityEngine;

public class BallSkin : MonoBehaviour
{
    public GameObject[] balls;

    private void Awake()
    {
        for (int i = 0; i < balls.Length; i++)
        {
            balls[i].gameObject.SetActive(false);
        }
        balls[PlayerPrefs.GetInt("equippedBall")].gameObject.SetActive(true);
    }
}

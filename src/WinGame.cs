using UnityEngine;

/// <summary>
/// The win marker on top of the tower: a ball reaching it after the last block wins the level.
/// </summary>
public class WinGame : MonoBehaviour
{
    public static bool gameIsWon = false;

    public GameObject winScreen;

    void Awake()
    {
        gameIsWon = false;
    }

    void OnTriggerEnter(Collider other)
    {
        if ((other.tag == "ball" || other.tag == "specialball") && !gameIsWon && !Obstacle.gameOver)
        {
            gameIsWon = true;
            PlayerPrefs.SetInt("level", PlayerPrefs.GetInt("level") + 1);
            PlayerPrefs.SetInt("playerDied", 0);
            // Clears the saved rolls so the next level gets new obstacles and a new tower.
            FieldManager.ResetPlayerPrefsPos(0);

            winScreen.SetActive(true);
        }
    }
}

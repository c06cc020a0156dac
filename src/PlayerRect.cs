using UnityEngine;

/// <summary>
/// The tap area: while the screen is held it fires a ball from the shoot point every fire interval, or
/// the special ball once the power bar is full.
/// </summary>
public class PlayerRect : MonoBehaviour
{
    /// <summary>
    /// True while the screen is held.
    /// </summary>
    public static bool hasShot = false;

    public GameObject ball;
    public GameObject specialBall;
    public Transform shootPoint;
    public LoadingBar loadingBar;
    [Space]
    public float fireInterval;
    private float nextShotTime;

    void Update()
    {
        hasShot = Input.GetMouseButton(0);

        if (hasShot && Time.time >= nextShotTime)
        {
            nextShotTime = Time.time + fireInterval;
            GameObject shot = loadingBar.animationPlay ? specialBall : ball;
            Instantiate(shot, shootPoint.position, shootPoint.rotation);
        }
    }

    // Hidden at game over, so shooting stops with it.
    void OnDisable()
    {
        hasShot = false;
    }
}

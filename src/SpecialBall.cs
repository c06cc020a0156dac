using UnityEngine;

/// <summary>
/// The special ball fired once the power bar is full; BlocksManager clears the flag when it lands.
/// </summary>
public class SpecialBall : MonoBehaviour
{
    public static bool isFree3 = false;

    void Start()
    {
        isFree3 = true;
    }
}

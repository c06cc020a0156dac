using UnityEngine;

/// <summary>
/// Holds the gold total, loaded from prefs when the scene starts so broken blocks add to the saved total.
/// </summary>
public class PointsManager : MonoBehaviour
{
    public static int gold;

    void Awake()
    {
        gold = PlayerPrefs.GetInt("gold");
    }
}

/*
 * Sets up a level scene at Start. It shows the tap-to-shoot hint on first launch only, reads the
 * saved level (raising it to at least 1), and activates the arch and outer obstacles selected by
 * PlayerPrefs flags. On a normal start those flags are rolled at random and saved; when playerDied
 * is 1 the rolls are skipped and the saved flags reused, so a retry shows the same obstacles. The
 * level then sets the animator speeds and may start a looping coroutine that briefly slows one
 * rotator. Public methods reset progress, reload the scene or open the main menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FieldManager : MonoBehaviour
{
    public GameObject tap_to_shoot_button;
    [Space]
    public GameObject fadeSceneImage;
    public int level;
    public Text levelText;

    [Space]
    public Transform archObsRotator;
    private Animator archObsAnim;
    public float archObsSpeed;

    [Space]
    public Transform outerObsRotator;
    private Animator outerObsAnim;
    public float outerObsSpeed;

    [Space]
    public GameObject[] archChildren1;
    public GameObject[] archChildren2;
    public GameObject archParent1;
    public GameObject archParent2;
    public GameObject[] outerObsChildren;

    /// <summary>
    /// Shared by both slowness setters: once either starts its coroutine, neither will start
    /// another in this scene.
    /// </summary>
    private bool activeSlowness = false;

    void Start()
    {
        Input.multiTouchEnabled = false;
        LevelSetup();
    }

    private void LevelSetup()
    {
        // The flag is saved right after the first display, so later loads hide the hint.
        if (PlayerPrefs.GetInt("tapToScreenShown") == 0)
        {
            tap_to_shoot_button.SetActive(true);
            PlayerPrefs.SetInt("tapToScreenShown", 1);
        }

        else
        {
            tap_to_shoot_button.SetActive(false);
        }

        fadeSceneImage.GetComponent<Image>().enabled = true;
        archObsAnim = archObsRotator.gameObject.GetComponent<Animator>();
        outerObsAnim = outerObsRotator.gameObject.GetComponent<Animator>();
        // Randomizes only the arch rotator's Z angle.
        Vector3 archObsAngle = archObsRotator.eulerAngles;
        archObsAngle.z = Random.Range(0f, 360f);
        archObsRotator.eulerAngles = archObsAngle;

        archObsSpeed = 1f;
        outerObsSpeed = 1f;

        // A missing key reads as 0, so a fresh install, or any non-positive saved value, becomes
        // level 1.
        if (PlayerPrefs.GetInt("level") <= 0)
        {
            PlayerPrefs.SetInt("level",1);
        }

        // level must be set here, before PlayerPrefsRandomArchSetup, which reads it.
        level = PlayerPrefs.GetInt("level");
        levelText.text = "Level: " + level.ToString();


        // Everything is hidden first so that only the children chosen by the flags below end up
        // active.
        DisableTransforms(archChildren1);
        DisableTransforms(archChildren2);
        DisableTransforms(outerObsChildren);

        // The random setup methods only ever set flags to 1; in this file only ResetPlayerPrefsPos
        // clears them.
        PlayerPrefsRandomArchSetup();
        // The same flag activates the same index in both arch groups.
        RandArchObsSetup(archChildren1);
        RandArchObsSetup(archChildren2);

        PlayerPrefsRandomOuterSetup();
        RandOutObsSetup(outerObsChildren);

        // Integer ranges exclude the maximum, so the delays are 4 to 6 s and 3 to 5 s.
        int randomFloatDelay = Random.Range(4, 7);
        int randomFloatDelay2 = Random.Range(3, 6);

        // Level bands are half-open. Levels 0–11 hide the outer obstacles, 15–19 randomise the
        // arch speed in [0.8, 1.2] and may slow the arch, 20–49 may slow the outer ring, and 50+
        // may slow either. Levels 12–14 keep speed 1 with outer obstacles shown.
        if (Difficulty(0, 12))
        {
            DisableTransforms(outerObsChildren);
            archObsSpeed = 1f;
        }

        if (Difficulty(15, 20))
        {
            archObsSpeed = Random.Range(0.8f, 1.2f);
            SetRandomDelaySlowness(randomFloatDelay);
        }

        if (Difficulty(20, 50))
        {
            SetRandomDelaySlowness2(randomFloatDelay2);
        }

        if (Difficulty(50, 1000000))
        {
            // Each setter needs a roll above 0.5 and no active slowness. So at level 50+ the arch
            // slows with 50% odds, the outer ring with 25%, and neither with 25%.
            SetRandomDelaySlowness(randomFloatDelay);
            SetRandomDelaySlowness2(randomFloatDelay2);
        }
        // Applied after all bands so the randomised arch speed takes effect; the slowdown
        // coroutines also restore to these fields.
        archObsAnim.speed = archObsSpeed;
        outerObsAnim.speed = outerObsSpeed;
    }

    /// <summary>
    /// True when the saved level lies in [minLevel, maxLevel); e.g. level 20 matches (20, 50) but
    /// not (15, 20).
    /// </summary>
    private bool Difficulty(int minLevel, int maxLevel)
    {
        if (PlayerPrefs.GetInt("level") >= minLevel && PlayerPrefs.GetInt("level") < maxLevel)
        {
            return true;
        }

        else
        {
            return false;
        }
    }

    public void DisableTapToShootButton()
    {
        // Hides the hint only once LevelSetup has recorded it as shown.
        if (PlayerPrefs.GetInt("tapToScreenShown") == 1)
        {
            tap_to_shoot_button.SetActive(false);
        }
    }

    /// <summary>
    /// Only resets the saved level and gold; the scene is not reloaded here.
    /// </summary>
    public void SetLevelToOne()
    {
        PlayerPrefs.SetInt("level", 1);
        PlayerPrefs.SetInt("gold", 0);
    }

    /// <summary>
    /// Leaves playerDied untouched, so flags read on the reload depend on its current value.
    /// </summary>
    public void ReloadScene()
    {
       SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// LoadScene finishes loading on a later frame, so playerDied is already 1 when the new scene
    /// starts, and the saved obstacle and block layouts are reused.
    /// </summary>
    public void ReloadTheSameScene()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        PlayerPrefs.SetInt("playerDied", 1);
    }

    public void LoadMainMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }

    /// <summary>
    /// After each delay, divides the arch animator speed by 5 for 0.7 s, then restores
    /// archObsSpeed; e.g. 1 becomes 0.2. It repeats for as long as the coroutine runs.
    /// </summary>
    IEnumerator SlowDownTransformRotation(float delay)
    {
        while (true)
        {
            yield return new WaitForSeconds(delay);

            archObsAnim.speed = archObsAnim.speed / 5;
            yield return new WaitForSeconds(0.7f);
            archObsAnim.speed = archObsSpeed;
        }
    }

    /// <summary>
    /// The same cycle, applied to the outer rotator and outerObsSpeed.
    /// </summary>
    IEnumerator SlowDownTransformRotation2(float delay)
    {
        while (true)
        {
            yield return new WaitForSeconds(delay);

            outerObsAnim.speed = outerObsAnim.speed / 5;
            yield return new WaitForSeconds(0.7f);
            outerObsAnim.speed = outerObsSpeed;
        }
    }

    void SetRandomDelaySlowness(float randomFloatDelay)
    {
       
        if (activeSlowness == false)
        {
            float randomFloat = Random.Range(0f, 1f);

            if (randomFloat > 0.5f)
            {
                StartCoroutine(SlowDownTransformRotation(randomFloatDelay));
                activeSlowness = true;
            }   
        }
    }

    void SetRandomDelaySlowness2(float randomFloatDelay)
    {
        if (activeSlowness == false)
        {
            float randomFloat = Random.Range(0f, 1f);

            if (randomFloat > 0.5f)
            {
                StartCoroutine(SlowDownTransformRotation2(randomFloatDelay));
                activeSlowness = true;
            }
        }
    }

    /// <summary>
    /// Rolls only on a normal start: up to 0.33 picks index 0, up to 0.66 picks index 1, and above
    /// that picks index 2 if level &gt; 8, otherwise index 1. Below level 9, index 1 therefore has
    /// about two-thirds odds.
    /// </summary>
    void PlayerPrefsRandomArchSetup()
    {
        if (PlayerPrefs.GetInt("playerDied") == 0)
        {
            float rand = Random.Range(0f, 1f);
            Debug.LogFormat("<color=green><b> Rand inside PlayerPrefsRandArchSetup is {0}</b></color>", rand);

            if (rand <= 0.33f)
            {
                PlayerPrefs.SetInt("randarchobs0", 1);
            }
            else if (rand > 0.33f && rand <= 0.66f)
            {
                PlayerPrefs.SetInt("randarchobs1", 1);
            }
            else if (rand > 0.66f && level > 8)
            {
                PlayerPrefs.SetInt("randarchobs2", 1);
            }

            else if (rand > 0.66f)
            {
                PlayerPrefs.SetInt("randarchobs1", 1);
            }
        }
    }

    /// <summary>
    /// Checks the flags in the order 0, 1, 2 and activates only the first one set; with none set,
    /// no child in the group is shown.
    /// </summary>
    void RandArchObsSetup(GameObject[] myGameobjectsArray1)
    {

        if (PlayerPrefs.GetInt("randarchobs0") == 1)
        {
            myGameobjectsArray1[0].SetActive(true);
        }

        else if (PlayerPrefs.GetInt("randarchobs1") == 1)
        {
            myGameobjectsArray1[1].SetActive(true);
        }

        else if (PlayerPrefs.GetInt("randarchobs2") == 1)
        {
            myGameobjectsArray1[2].SetActive(true);
        }
    }

    /// <summary>
    /// Writes the same value to every obstacle flag and to saveCurrentBlocksSetup, which
    /// BlocksManager reads. Passing 0 lets the next normal start roll fresh obstacle and block
    /// layouts.
    /// </summary>
    public static void ResetPlayerPrefsPos(int zero_or_one)
    {
        PlayerPrefs.SetInt("randarchobs0", zero_or_one);
        PlayerPrefs.SetInt("randarchobs1", zero_or_one);
        PlayerPrefs.SetInt("randarchobs2", zero_or_one);
        PlayerPrefs.SetInt("archParent1", zero_or_one);
        PlayerPrefs.SetInt("archParent2", zero_or_one);
        PlayerPrefs.SetInt("outerObs0", zero_or_one);
        PlayerPrefs.SetInt("outerObs1", zero_or_one);
        PlayerPrefs.SetInt("outerObs2", zero_or_one);
        PlayerPrefs.SetInt("outerObs3", zero_or_one);
        PlayerPrefs.SetInt("outerObs4", zero_or_one);
        PlayerPrefs.SetInt("saveCurrentBlocksSetup", zero_or_one);
    }

    /// <summary>
    /// Odds by threshold: 20% index 0, 35% index 1, 35% index 2, 5% index 3, 5% index 4.
    /// </summary>
    void PlayerPrefsRandomOuterSetup()
    {
        if (PlayerPrefs.GetInt("playerDied") == 0)
        {
            float rand = Random.Range(0f, 1f);

            if (rand <= 0.2f)
            {
                PlayerPrefs.SetInt("outerObs0", 1);
            }
            else if (rand > 0.2f && rand <= 0.55f)
            {
                PlayerPrefs.SetInt("outerObs1", 1);
            }
            else if (rand > 0.55f && rand <= 0.9f)
            {
                PlayerPrefs.SetInt("outerObs2", 1);
            }
            else if (rand > 0.9f && rand <= 0.95f)
            {
                PlayerPrefs.SetInt("outerObs3", 1);
            }
            else if (rand > 0.95f)
            {
                PlayerPrefs.SetInt("outerObs4", 1);
            }
        }
    }

    /// <summary>
    /// Indexes 3 and 4 appear only above level 20; below that they fall back to 2 and 1. The first
    /// flag set wins.
    /// </summary>
    void RandOutObsSetup(GameObject[] myGameobjectsArray)
    {
        if (PlayerPrefs.GetInt("outerObs0") == 1)
        {
            myGameobjectsArray[0].SetActive(true);
        }
        else if (PlayerPrefs.GetInt("outerObs1") == 1)
        {
            myGameobjectsArray[1].SetActive(true);
        }
        else if (PlayerPrefs.GetInt("outerObs2") == 1)
        {
            myGameobjectsArray[2].SetActive(true);
        }
        else if (PlayerPrefs.GetInt("outerObs3") == 1)
        {
            if (PlayerPrefs.GetInt("level") > 20)
            {
                myGameobjectsArray[3].SetActive(true);
            }
            else
            {
                myGameobjectsArray[2].SetActive(true);
            }
        }
        else if (PlayerPrefs.GetInt("outerObs4") == 1)
        {
            if (PlayerPrefs.GetInt("level") > 20)
            {
                myGameobjectsArray[4].SetActive(true);
            }
            else
            {
                myGameobjectsArray[1].SetActive(true);
            }
        }
    }

    public void DisableTransforms(GameObject[] myGameobjects)
    {
        for (int i = 0; i < myGameobjects.Length; i++)
        {
            myGameobjects[i].SetActive(false);
        }

    }

}

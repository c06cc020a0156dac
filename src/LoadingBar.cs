/*
 * A fill bar that rises while PlayerRect.hasShot is true, taking fillStrenght seconds to go from
 * empty to full, and drains over unfillTime seconds otherwise. Reaching full shows the star and
 * enables the bar's Animator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadingBar : MonoBehaviour
{
    public Image myLoadingBar;
    public Image starImage;
    public bool animationPlay;

    public float fillStrenght;
    public float unfillTime;

    void Start () 
    {
        animationPlay = false;
        starImage.gameObject.SetActive(false);

        myLoadingBar.fillAmount = 0;
        myLoadingBar.gameObject.GetComponent<Animator>().enabled = false;
    }

	void Update () 
    {
        if (PlayerRect.hasShot && myLoadingBar.fillAmount <= 1f)
        {
            myLoadingBar.fillAmount += 1f / fillStrenght * Time.deltaTime;
        }

        else if (!PlayerRect.hasShot && myLoadingBar.fillAmount < 1f)
        {
            myLoadingBar.fillAmount -= 1f / unfillTime * Time.deltaTime;
        }

        // The coroutine resumes at the end of this same frame and sets animationPlay before the
        // next Update, so it starts once per scene load.
        if (myLoadingBar.fillAmount >= 1f && animationPlay == false)
        {
            StartCoroutine(PlayAnimationOnce());
        }
	}

    IEnumerator PlayAnimationOnce()
    {
        starImage.gameObject.SetActive(true);

        yield return new WaitForEndOfFrame();

        myLoadingBar.gameObject.GetComponent<Animator>().enabled = true;
        animationPlay = true;
    }
}

/*
 * A block that loses a hit point each time a ball-tagged collider enters its trigger. On each hit
 * it destroys that ball, flashes and pulses its size, and gives the point back 0.75 s later if it
 * survives. When its points reach zero it plays a sound and sets BlocksManager.isFree so the
 * holder drops one step. It then spawns a particle effect, adds gold (1 for a block tag, 5 for
 * goldBlock) to PointsManager and PlayerPrefs, and deactivates itself. Awake finds shared scene
 * objects by tag, so those tagged objects must already exist.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class Block : MonoBehaviour
{

    public Text goldText;

    [SerializeField] private Transform blocksHolder;
    [Space]
    public GameObject deathParticlePrefab;
    public GameObject goldDeathPrefab;
    
    public TextMeshPro hitPointsText;

    private Renderer myColorRenderer;
    private Color defaultObjectColor;

    public AudioSource destroyBlockSound;
    public AudioSource collisionWithBallSound;

    [Space]
    public int hitPoints = 1;

    void Awake()
    {
        blocksHolder = GameObject.FindGameObjectWithTag("blocksholder").GetComponent<Transform>();
        goldText = GameObject.FindGameObjectWithTag("goldtext").GetComponent<Text>();
        goldText.text = PlayerPrefs.GetInt("gold").ToString();

        hitPointsText = GetComponentInChildren<TextMeshPro>();
        // Integer Random.Range excludes its maximum, so each block starts with 1 to 3 hit points.
        hitPoints = Random.Range(1, 4);

        destroyBlockSound = GameObject.FindGameObjectWithTag("destroyBlockSound").GetComponent<AudioSource>();
        collisionWithBallSound = GameObject.FindGameObjectWithTag("ballCollisionSound").GetComponent<AudioSource>();
    }

    void Start()
    {
        myColorRenderer = GetComponent<Renderer>();
        hitPointsText.text = hitPoints.ToString();
        defaultObjectColor = myColorRenderer.material.color;
    }
   
    IEnumerator OnTriggerEnter(Collider other)
    {
        if (other.tag == "ball")
        {
            StartCoroutine(ChangeSize());

            collisionWithBallSound.Play();
            Destroy(other.gameObject);
            hitPoints--;
            hitPointsText.text = hitPoints.ToString();

            // While the hit is still pending, the label never shows 0: a 1-point block shows "1"
            // until the check after the 0.05 s pause sets "0".
            if (hitPointsText.text == "0")
            {
                hitPointsText.text = "1";
            }

            yield return new WaitForSeconds(0.05f);

            // Uses <= and resets to 0 because a second ball entering during the pause can push
            // hitPoints below zero.
            if (hitPoints <= 0)
            {
                destroyBlockSound.Play();
                hitPoints = 0;
                hitPointsText.text = "0";
                BlocksManager.isFree = true;

                // Only the block and goldBlock tags pay gold; a block with any other tag still
                // deactivates.
                if (this.gameObject.tag == "block")
                {
                    Instantiate(deathParticlePrefab, transform.position, deathParticlePrefab.transform.rotation);

                    PointsManager.gold++;
                    PlayerPrefs.SetInt("gold", PointsManager.gold);
                    goldText.text = PlayerPrefs.GetInt("gold").ToString();
                   
                }

                else if (this.gameObject.tag == "goldBlock")
                {
                    Instantiate(goldDeathPrefab, transform.position, goldDeathPrefab.transform.rotation);

                    PointsManager.gold = PointsManager.gold + 5;
                    PlayerPrefs.SetInt("gold", PointsManager.gold);
                    goldText.text = PlayerPrefs.GetInt("gold").ToString();
                }

                this.gameObject.SetActive(false);
            }

            // Reached only when the block survived, because deactivating it stops this coroutine.
            // A block therefore dies only when hits come faster than points return: with 2 points,
            // hits 0.3 s apart reach 0, but hits 1 s apart never do.
            yield return new WaitForSeconds(0.7f);
            hitPoints++;
            hitPointsText.text = hitPoints.ToString();
        }
   }

    /// <summary>
    /// Tints the block and widens X and Z by 0.3 in three steps 0.03 s apart, then restores the
    /// colour and shrinks by the same 0.3. A full run leaves the scale unchanged, and overlapping
    /// runs each undo only their own growth.
    /// </summary>
    public IEnumerator ChangeSize()
    {
        Color32 whiteGrey = new Color32(205, 205, 201, 50);

        myColorRenderer.material.color = whiteGrey;
        transform.localScale += new Vector3(0.1f, 0, 0.1f);
        yield return new WaitForSeconds(0.03f);

        transform.localScale += new Vector3(0.1f, 0, 0.1f);
        yield return new WaitForSeconds(0.03f);

        transform.localScale += new Vector3(0.1f, 0, 0.1f);
        yield return new WaitForSeconds(0.03f);

        myColorRenderer.material.color = defaultObjectColor;
        transform.localScale += new Vector3(-0.1f, 0, -0.1f);
        yield return new WaitForSeconds(0.03f);

        transform.localScale += new Vector3(-0.1f, 0, -0.1f);
        yield return new WaitForSeconds(0.03f);

        transform.localScale += new Vector3(-0.1f, 0, -0.1f);
    }
}

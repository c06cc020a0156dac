/*
 * Builds a vertical stack of block clones under blocksHolder and lowers the holder one step
 * whenever a block reports its destruction. On a fresh start it rolls the prefab index, stack
 * size, gold-block interval and colour index, then saves them to PlayerPrefs. When
 * saveCurrentBlocksSetup is 1 or the player has died, it reads them back, so a retry rebuilds the
 * same stack. A specialball in its trigger drops the holder three steps, and once
 * WinGame.gameIsWon is set, any ball entering or leaving the trigger is deactivated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlocksManager : MonoBehaviour
{
    [Space]
    public float spawnSpaceBetweenBlocks;
    public Transform spawnPoint;
    public Transform blocksHolder;
    public int minRandomSize;
    public int maxRandomSize;
    public GameObject[] blockPrefab;
    private Renderer prefabColorRenderer;

    private Vector3 firstSpawnPosition;
    public Transform winTransform;

    private int selectPrefab;
    private int size;
    private int rand;

    /// <summary>
    /// Static flag shared with Block: a destroyed block sets it, and the next Update here lowers
    /// the holder and clears it, so two destructions in one frame give a single step.
    /// </summary>
    public static bool isFree = false;

    private int clrVariants;
    public Color32[] colorVariants = new Color32[7];

    void Awake()
    {
        // Cached so SpawnAdjustedBlocks can put spawnPoint back after walking it up the stack.
        firstSpawnPosition = spawnPoint.position;
    }
    
    void Start()
    {
        // SetupBlocks acts only when playerDied is 0 and CheckPlayerDeathAndCreateBlocks only when
        // it is 1, so for those values exactly one of them spawns the stack.
        SetupBlocks();
        CheckPlayerDeathAndCreateBlocks();
      
        Debug.Log("saveCurrentSetup: " + PlayerPrefs.GetInt("saveCurrentBlocksSetup"));
    }

    void SetupBlocks()
    {
        if (PlayerPrefs.GetInt("playerDied") == 0 && PlayerPrefs.GetInt("saveCurrentBlocksSetup") == 0)
        {
            PlayerPrefs.SetInt("saveCurrentBlocksSetup", 1);


            selectPrefab = Random.Range(0, blockPrefab.Length);
            PlayerPrefs.SetInt("selectPrefab", selectPrefab);


             // Integer ranges exclude the maximum: size falls between minRandomSize and
             // maxRandomSize - 1, and rand between 10 and 14.
             size = Random.Range(minRandomSize, maxRandomSize);
            PlayerPrefs.SetInt("blocksSize", size);


             rand = Random.Range(10, 15);
            PlayerPrefs.SetInt("goldBlockRand", rand);

            clrVariants = Random.Range(0, colorVariants.Length);
            PlayerPrefs.SetInt("clrVariants", clrVariants);

           
            SpawnAdjustedBlocks();

        }

        else if (PlayerPrefs.GetInt("saveCurrentBlocksSetup") == 1 && PlayerPrefs.GetInt("playerDied") == 0)
        {
             selectPrefab = PlayerPrefs.GetInt("selectPrefab");
             rand = PlayerPrefs.GetInt("goldBlockRand");
            SpawnAdjustedBlocks();
        }

    }

    void CheckPlayerDeathAndCreateBlocks()
    {
         if (PlayerPrefs.GetInt("playerDied") == 1)
         {
             selectPrefab = PlayerPrefs.GetInt("selectPrefab");
             rand = PlayerPrefs.GetInt("goldBlockRand");
             SpawnAdjustedBlocks();
         }
    }

    void SpawnAdjustedBlocks()
    {

        // The array serves only as a count; its length comes from the saved blocksSize, which this
        // branch does not reload.
        int[] blocksSetup = new int[PlayerPrefs.GetInt("blocksSize")];

        for (int i = 0; i < blockPrefab.Length; i++)
        {
            prefabColorRenderer = blockPrefab[i].GetComponent<Renderer>();
        }

        // Setting sharedMaterial changes the material shared by every renderer using it, not a
        // per-object copy.
        prefabColorRenderer.sharedMaterial.color = colorVariants[PlayerPrefs.GetInt("clrVariants")];

        for (int i = 0; i < blocksSetup.Length; i++)
        {
            // Each clone sits one spacing above the previous one, and the first sits one spacing
            // above the start; e.g. a spacing of 0.5 from y = 0 gives 0.5, 1.0, 1.5.
            spawnPoint.position = new Vector3(spawnPoint.position.x, spawnPoint.position.y + spawnSpaceBetweenBlocks, spawnPoint.position.z);
            GameObject clone = Instantiate(blockPrefab[selectPrefab], spawnPoint.position, Quaternion.identity);
            clone.transform.parent = blocksHolder;
            clone.gameObject.SetActive(true);

            // Even-indexed blocks are 0.1 wider in X and Z, which gives alternating widths.
            if (i % 2 == 0)
            {
                clone.gameObject.transform.localScale += new Vector3(0.1f, 0, 0.1f);
            }

            // With rand 10, blocks 10, 20, 30 and so on turn gold; i > 1 skips index 0, which
            // every rand divides. Using .material gives the clone its own copy, so the yellow
            // stays off the shared colour.
            if (i > 1 && i % rand == 0)
            {
                clone.gameObject.GetComponent<Renderer>().material.color = new Color32(255, 230, 0, 255);
                clone.tag = "goldBlock";
            }
        }

        // The win marker sits at the top block's height and is parented to the holder, so it
        // descends with the stack.
        winTransform.transform.position = spawnPoint.position;
        winTransform.transform.parent = blocksHolder;

        spawnPoint.position = firstSpawnPosition;
    }

    private void Update()
    {
        if (isFree == true)
        {
            // Lowering the whole holder by one spacing moves every remaining block, and the win
            // marker, down one slot.
            blocksHolder.position = new Vector3(blocksHolder.position.x, blocksHolder.position.y - spawnSpaceBetweenBlocks, blocksHolder.position.z);
            isFree = false;
        }
    }

    IEnumerator OnTriggerEnter(Collider other)
    {
        if (other.tag == "specialball")
        {
            // isFree3 clears at once, but the three-step drop comes 0.3 s later.
            SpecialBall.isFree3 = false;

            yield return new WaitForSeconds(0.3f);
           

            blocksHolder.position = new Vector3(blocksHolder.position.x, blocksHolder.position.y - spawnSpaceBetweenBlocks * 3, blocksHolder.position.z);
        }

        // This check runs for any collider; for a specialball it only runs after the 0.3 s wait.
        if (WinGame.gameIsWon == true)
        {
            if (other.tag == "ball" || other.tag == "specialball")
            {
                other.gameObject.SetActive(false);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (WinGame.gameIsWon == true)
        {
            if (other.tag == "ball" || other.tag == "specialball")
            {
                other.gameObject.SetActive(false);
            }
        }
    }
}

/*
 * When a "ball"-tagged object hits this obstacle, the collision handler shakes the camera, plays
 * the hit sound, briefly pulses the obstacle's size and colour, and sends the ball back. It then
 * starts the loss sequence, which sets the static gameOver flag and hides both shooting images.
 * After a short delay it plays the game-over sound and shows the restart screen. The sequence does
 * nothing once WinGame.gameIsWon is set, and allowToPlay lets it run only once for this obstacle.
 */
using UnityEngine;
using EZCameraShake;

using System.Collections;
using System.Collections.Generic;


public class Obstacle : MonoBehaviour
{

	public GameObject shootImage;
	private CameraShaker camShaker;

	public GameObject gameOverImage;
	public GameObject shootWindImage;

	public AudioSource gameOverSound;
	public AudioSource hitSound;

	private Renderer myColorRenderer;
	private Color defaultObjectColor;

	bool allowToPlay;

	public static bool gameOver;

	private void Awake()
	{
		shootImage = GameObject.FindGameObjectWithTag("shootimage");
		camShaker = GameObject.FindGameObjectWithTag("MainCamera").GetComponentInParent<CameraShaker>();

		gameOverImage.SetActive(false);
	}

	// Use this for initialization
	void Start()
	{
		gameOver = false;
		myColorRenderer = GetComponent<Renderer>();
		// Cached so that ChangeSize can restore the original colour after the hit flash.
		defaultObjectColor = myColorRenderer.material.color;
		gameOverImage.gameObject.SetActive(false);
		allowToPlay = true;
	}

	void OnCollisionEnter(Collision collision)
	{
		float random1 = Random.Range(1f, 5f);
		float random2 = Random.Range(1f, 5f);

		if (collision.collider.tag == "ball")
		{
			camShaker.ShakeOnce(1f, 1f, 0.1f, 0.1f);
			hitSound.Play();
			StartCoroutine(ChangeSize());

			// The ball gets a mass of 5 and all its axes are unfrozen, then it moves backwards
			// along its own forward axis at half its BallMovement speed; a speed of 10 gives a
			// velocity of 5 opposite to forward.
			collision.gameObject.GetComponent<Rigidbody>().mass = 5;
			collision.gameObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
			collision.gameObject.GetComponent<Rigidbody>().velocity = (collision.transform.forward * -(collision.gameObject.GetComponent<BallMovement>().speed / 2));

			StartCoroutine(GameOver());

		}
	}

	IEnumerator GameOver()
	{
		if (!WinGame.gameIsWon )
		{

            // Stops later hits from restarting the loss sequence.
            if(allowToPlay)
            {
				gameOver = true;
				Debug.LogFormat("game is lost: {0}", gameOver);
				allowToPlay = false;

				shootImage.gameObject.SetActive(false);
				shootWindImage.SetActive(false);

				yield return new WaitForSeconds(0.2f);
				gameOverSound.Play();

				//show restart screen
				gameOverImage.gameObject.SetActive(true);
			}

		}
	}

	public IEnumerator ChangeSize()
	{
		Color32 whiteGrey = new Color32(205, 205, 201, 50);

		myColorRenderer.material.color = whiteGrey;

		//grow
		transform.localScale += new Vector3(0.1f, 0f, 0.1f);
		yield return new WaitForSeconds(0.03f);
		transform.localScale += new Vector3(0.1f, 0f, 0.1f);
		yield return new WaitForSeconds(0.03f);
		transform.localScale += new Vector3(0.1f, 0f, 0.1f);
		yield return new WaitForSeconds(0.03f);

		myColorRenderer.material.color = defaultObjectColor;
		//shrink

		transform.localScale += new Vector3(-0.1f, 0f, -0.1f);
		yield return new WaitForSeconds(0.03f);
		transform.localScale += new Vector3(-0.1f, 0f, -0.1f);
		yield return new WaitForSeconds(0.03f);
		// The three +0.1 steps and the three -0.1 steps cancel out, so the x and z scale end where
		// they began.
		transform.localScale += new Vector3(-0.1f, 0f, -0.1f);

	}
}

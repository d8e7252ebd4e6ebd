/*
 * Plays the startup splash sequence as a coroutine. After a short delay it plays an accent sound
 * and types the text letter by letter with tick sounds. It then fades in the splash image, plays a
 * second sound, and queues a scene change to the title scene. A key press skips each wait or fade
 * it is checked in. Once the sequence finishes, a single mouse click triggers the animator and a
 * punch-scale effect.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Briralio
{
	public class UISplashScreen : MonoBehaviour
	{
		[SerializeField]
		private Animator nbrosAnimator = null;
		[SerializeField]
		private Image briralioImage = null;
		[SerializeField]
		private Image splashImage = null;
		[SerializeField]
		private Text text = null;

		const string ANIMATOR_CLICK_TRIGGER = "Click Trigger";
		readonly char[] WelleRel_BROS_ARRAY = new char[] {'F','E','R','N','W','O','O','D',' ','G','A','M','E','S','\n',
                                                        '-','-','-','-','-','-','-','-','-','-','-','-','-','-','-','-','\n',
                                                        'S','t','u','d','i','o','s' };

		float timer = 0f;
		bool isVisible = false;

		[SerializeField]
		private float fadeSpeed = 0.5f;
		[Space]
		[SerializeField]
		private float initialDelay = 1.5f;
		[SerializeField]
		private float audioDelay = 1.5f;
		[SerializeField]
		private float loadDelay = 1.5f;

		Color alphaColor = Color.clear;

		private void Awake()
		{
			splashImage.color = new Color(1f, 1f, 1f, 0f);
			text.text = string.Empty;

			if (briralioImage)
			{
				briralioImage.enabled = false;
			}
		}

		System.Collections.IEnumerator Start()
		{
			// Waits one frame before timing the first delay.
			yield return null;

			timer = Time.unscaledTime + initialDelay;
			while (timer > Time.unscaledTime && Input.anyKeyDown == false)
			{
				yield return null;
			}

			ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.SplashScreenAccent, 1f, 1f);
			yield return StartCoroutine(TypeText());

			while (splashImage.color.a < 1f && Input.anyKeyDown == false)
			{
				// Adds fadeSpeed alpha per second of unscaled time until the image is opaque or a
				// key is pressed.
				alphaColor.a = Time.unscaledDeltaTime * fadeSpeed;
				splashImage.color += alphaColor;
				yield return null;
			}

			// Adds a full unit of alpha so a fade cut short by a key still ends opaque.
			alphaColor.a = 1f;
			splashImage.color += alphaColor;

			timer = Time.unscaledTime + audioDelay;
			while (timer > Time.unscaledTime && Input.anyKeyDown == false)
			{
				yield return null;
			}

			ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.Wellerel, 1f, 1f);
			// Only from here on does a click reach the animation in Woah.
			isVisible = true;

			EventManager.QueueGlobalEvent(new QuerySceneChangeEvent(this, SceneID.Title, loadDelay));
		}

		System.Collections.IEnumerator TypeText()
		{
			char[] letters = WelleRel_BROS_ARRAY;
			string typed = string.Empty;

			bool isDone = false;
			int i = 0;
			while (Input.anyKeyDown == false && isDone == false)
			{
				for (i = 0; i < letters.Length; ++i)
				{
					// A tick plays on every even-indexed letter, which is every other letter.
					if (i % 2 == 0)
					{
						ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.CountdownTick, 1f, 0.25f);
					}

					typed += letters[i];
					text.text = typed;

					if (i == letters.Length - 1)
					{
						isDone = true;
					}

					yield return null;
				}
			}

			// If a key is down when typing starts, the while body is skipped with i still 0, and
			// this loop writes all the letters at once. After a full typing pass, i equals the
			// length and this loop adds nothing.
			for (int k = i; k < letters.Length; ++k)
			{
				typed += letters[k];
				text.text = typed;

				if (k == letters.Length - 1)
				{
					isDone = true;
				}
			}
		}

		private void Update()
		{
			if (Input.GetMouseButtonDown(0))
			{
				Woah();
			}
		}

		void Woah()
		{
			if (enabled == false || isVisible == false)
			{
				return;
			}

			nbrosAnimator.SetTrigger(ANIMATOR_CLICK_TRIGGER);
			ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.BerserkPickup, 1f, 1f);

			if (briralioImage)
			{
				briralioImage.enabled = true;
				iTween.PunchScale(briralioImage.gameObject, Vector3.one * 1.1f, 0.5f);
			}

			// Disabling the component stops Update, so the click effect plays at most once.
			enabled = false;
		}
	}
}

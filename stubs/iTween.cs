// Stand-in for iTween (the tween library, absent here): PunchScale and Stop, the two calls the code makes.
// A punch is a coroutine on an iTween component added to the target: the scale shakes by the amount, dying away
// over the time, and ends back at the scale it started from.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	private const int Shakes = 3;

	private Coroutine punch;
	private Vector3 startScale;

	public static void PunchScale(GameObject target, Vector3 amount, float time)
	{
		Stop(target);
		var tween = target.GetComponent<iTween>();
		if (tween == null)
			tween = target.AddComponent<iTween>();
		tween.startScale = target.transform.localScale;
		tween.punch = tween.StartCoroutine(tween.Punch(amount, time));
	}

	/// <summary>Stops a running punch on the target and puts its scale back.</summary>
	public static void Stop(GameObject target)
	{
		var tween = target.GetComponent<iTween>();
		if (tween == null || tween.punch == null)
			return;
		tween.StopCoroutine(tween.punch);
		tween.punch = null;
		target.transform.localScale = tween.startScale;
	}

	private IEnumerator Punch(Vector3 amount, float time)
	{
		for (float elapsed = 0f; elapsed < time; elapsed += Time.deltaTime)
		{
			float t = elapsed / time;
			transform.localScale = startScale + amount * (Mathf.Sin(t * Mathf.PI * 2f * Shakes) * (1f - t));
			yield return null;
		}
		transform.localScale = startScale;
		punch = null;
	}
}

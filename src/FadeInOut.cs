/*
 * Fades a renderer's material alpha down to targetAlphaFaded and back up to the colour recorded in
 * Start. A fade-out enables the renderer and runs an optional callback when it ends. A fade-in
 * restores the colour and then disables the renderer. Starting either fade stops every coroutine
 * on this component, so the newer fade continues from the current colour.
 */
using System.Collections;
using UnityEngine;

public class FadeInOut : MonoBehaviour {
	/// <summary>
	/// Start records this colour, and Start must have run before a fade-in.
	/// </summary>
	Color originalColor;
	public float targetAlphaFaded = 0.3f;
	public float fadeInTime = 5;
	public float fadeOutTime = 5;

	// Use this for initialization
	void Start () {
		originalColor = GetComponent<Renderer>().material.color;
	}
	
	void Update () {
		
	}

	public void DoFadeOut(System.Action callback = null)
	{
		DoFadeOut(fadeOutTime, callback);
	}

	public void DoFadeOut(float duration, System.Action callback = null)
	{
		// The renderer is enabled because a finished fade-in leaves it disabled.
		GetComponent<Renderer>().enabled = true;
		StopAllCoroutines();
		StartCoroutine(FadeOut(duration, callback));
	}

	IEnumerator FadeOut(float duration, System.Action callback = null)
	{
		float elapsedTime = 0.0f;
		Color startColor = GetComponent<Renderer>().material.color;

		// Color.Lerp clamps t, so overshooting duration on the last frame is harmless. With
		// duration 5, at 2.5 s alpha is halfway to the target.
		while (elapsedTime <= duration)
		{
			GetComponent<Renderer>().material.color = Color.Lerp(startColor, new Color(startColor.r,
				startColor.g, startColor.b, targetAlphaFaded), elapsedTime / duration);
			elapsedTime += Time.deltaTime;
			yield return 0;
		}

		// The exact target is set after the loop, since the last lerp step can fall short.
		GetComponent<Renderer>().material.color = new Color(startColor.r, startColor.g,
			startColor.b, targetAlphaFaded);

		if (callback != null) callback();
	}

	public void DoFadeIn()
	{
		DoFadeIn(fadeInTime);
	}

	public void DoFadeIn(float duration)	
	{
		StopAllCoroutines();
		StartCoroutine(FadeIn(duration));
	}

	IEnumerator FadeIn(float duration)
	{
		float elapsedTime = 0.0f;
		Color startColor = GetComponent<Renderer>().material.color;

		while (elapsedTime <= duration)
		{
			// Lerps from whatever colour is current toward the recorded original, so an
			// interrupted fade-out resumes smoothly.
			GetComponent<Renderer>().material.color = Color.Lerp(startColor, originalColor, elapsedTime / duration);
			elapsedTime += Time.deltaTime;
			yield return 0;
		}

		GetComponent<Renderer>().material.color = originalColor;
		GetComponent<Renderer>().enabled = false; // hide it when we are done
	}
}

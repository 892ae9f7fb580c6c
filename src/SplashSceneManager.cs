/*
 * Drives the splash scene. It picks a quality level from screen size and then, after a fixed time,
 * fades out and loads the next scene through the loading screen.
 */
using UnityEngine;
using Elnetec;
using System.Collections;
using DarkTonic.MasterAudio;

public class SplashSceneManager : MonoBehaviour
{
	public string SceneNameToLoad;
	public FadeInOut Fade;
	public float TimeUntilFadeOut = 4F;
	
	public float ScreenHeightThreshold = 900F;
	public float ScreenWidthThreshold = 1200F;
	
	public int iPad2FrameRate = 30;
	
	private void Awake()
	{
		Application.targetFrameRate = 60;
		
		if (!Application.isEditor)
		{
			Debug.Log("Screen.height = " + Screen.height);
			Debug.Log("Screen.width = " + Screen.width);
	
			// Either screen dimension above its threshold selects level 1. A 1024x768 screen stays
			// at level 0, and a 2048x1536 screen gets level 1. In the editor, the quality level is
			// left unchanged.
			if (Screen.height > ScreenHeightThreshold || Screen.width > ScreenWidthThreshold)
			{
				QualitySettings.SetQualityLevel(1);
			}
			else
			{
				QualitySettings.SetQualityLevel(0);
			}
		}
		
		// GetQualityLevel indexes QualitySettings.names, so this log assumes at least as many
		// quality levels as the level that was set.
		Debug.Log("QualitySettings.GetQualityLevel() = " + QualitySettings.GetQualityLevel() + " (" + QualitySettings.names[QualitySettings.GetQualityLevel()] + ")");
		Debug.Log("SystemInfo.systemMemorySize = " + SystemInfo.systemMemorySize);
	}

	private void Start()
	{
		StartCoroutine(WaitToFade());
	}
	
	private IEnumerator WaitToFade()
	{
		yield return new WaitForSeconds(TimeUntilFadeOut);
		System.Action callback = delegate() {
			LoadingScreen.LoadLevelWithLoadingScreen(SceneNameToLoad);
		};
		
		// The scene load runs only in the fade-out callback, so it starts after the fade has
		// finished.
		Fade.DoFadeOut(callback);
	}
}

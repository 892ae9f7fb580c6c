/*
 * Loads a banner in three chained requests (target, image, destination) and slides it onscreen
 * only when all of them succeed with a non-empty destination URL. Start parks the RectTransform
 * offscreen and builds the platform and language parts of each query before launching the
 * coroutine. Hide cancels any loading or slide-in and, only if the banner was shown, slides it
 * back out.
 */
using System.Collections;
using Elnetec.Utilities;
using Elnetec.Localization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Elnetec.Banner
{
	public class MoreGamesBanner : CustomComponent
	{
		[Header("Settings")]
		public string FromGame;
		public string ForcePlatform;

		[Header("Events")]
		public UnityEvent OnMovingIn;
		public UnityEvent OnMovingOut;
		
		[Header("Animation")]
		public Vector2 OffscreenOffset;
		public CurveAndDuration MovingIn;
		public CurveAndDuration MovingOut;

		[Header("References")]
		public RawImage BannerImage;

		private readonly string baseURL = "https://content.example/app_dynamic_content/banners/";
		
		private RectTransform rectTransform;
		
		private string currentPlatform;
		private string urlExtras;

		private Vector2 onscreenPosition;
		private Vector2 offscreenPosition;
		
		private string gameURL;

		/// <summary>
		/// Set only after all three requests succeed; Hide uses it to skip the slide-out for a
		/// banner that never appeared.
		/// </summary>
		private bool wasShown = false;


		private void Start()
		{
			this.rectTransform = this.GetComponent<RectTransform>();
			
			this.onscreenPosition = this.rectTransform.anchoredPosition;
			// Example: a layout position of (0, 100) with an offset of (0, -300) parks the banner
			// at (0, -200) until loading ends.
			this.offscreenPosition = this.onscreenPosition + this.OffscreenOffset;
			this.rectTransform.anchoredPosition = this.offscreenPosition;

			currentPlatform = ForcePlatform;
			if (ForcePlatform.IsEmpty())
			{
				if(Application.isEditor)
				{
					currentPlatform = "ios";
				}
				else
				{
					currentPlatform = Application.platform.ToString().ToLower();
				}	
			}

			// urlExtras starts null, and string concatenation treats null as empty, so this yields
			// just the language parameter.
			urlExtras = urlExtras + "&l=" + LanguageCode.Current;

			this.StartCoroutine(this.LoadingCoroutine());
		}

		private IEnumerator LoadingCoroutine()
		{
			var targetURL = this.baseURL + "?t=target" + "&f=unity" + "&fg=" + this.FromGame + "&v=2" + "&p=" + this.currentPlatform + urlExtras;
			var www = UnityWebRequest.Get(targetURL);
			yield return www.SendWebRequest();
			// Any network or HTTP error logs the error and ends the coroutine, leaving the banner
			// offscreen.
			if (www.isNetworkError || www.isHttpError)
			{
				this.LogError(www.error);
				yield break;
			}
			var target = www.downloadHandler.text;
			
			
			var imageURL = this.baseURL + "?t=image" + "&f=unity" + "&fg=" + this.FromGame + "&v=2" + "&p=" + this.currentPlatform + "&tgt=" + target + urlExtras;
			imageURL += "&w=" + Screen.currentResolution.width;
			imageURL += "&h=" + Screen.currentResolution.height;
			imageURL += "&dpi=" + Screen.dpi;

			www = UnityWebRequestTexture.GetTexture(imageURL);
			yield return www.SendWebRequest();
			if (www.isNetworkError || www.isHttpError)
			{
				this.LogError(www.error);
				yield break;
			}
			
			var texture = ((DownloadHandlerTexture)www.downloadHandler).texture;
			if (texture == null)
			{
				this.LogError("Texture is null.");
				yield break;
			}
			
			// The texture is assigned before the destination request, so a later failure leaves it
			// set while the banner stays offscreen.
			this.BannerImage.texture = texture;

			var destinationURL = this.baseURL + "?t=destination" + "&f=unity" + "&fg=" + this.FromGame + "&v=2" + "&p=" + this.currentPlatform + "&tgt=" + target + urlExtras;

			www = UnityWebRequest.Get(destinationURL);
			yield return www.SendWebRequest();
			if (www.isNetworkError || www.isHttpError)
			{
				this.LogError(www.error);
				yield break;
			}
			
			gameURL = www.downloadHandler.text;

			// An empty destination ends loading silently, with no error logged.
			if (gameURL.IsEmpty())
			{
				yield break;
			}

			this.wasShown = true;
			if (OnMovingIn != null)
			{
				OnMovingIn.Invoke();
			}
			yield return this.StartCoroutine(this.rectTransform.AnimateAnchoredPosition(this.onscreenPosition, this.MovingIn));
		}

		public void Hide()
		{
			// Stops the loading coroutine or a slide-in that is still running before the slide-out
			// starts.
			this.StopAllCoroutines();
			if (wasShown)
			{
				if (OnMovingOut != null)
				{
					OnMovingOut.Invoke();
				}
				this.StartCoroutine(this.rectTransform.AnimateAnchoredPosition(this.offscreenPosition, this.MovingOut));
			}
		}
		
		public void OnPressAndHold()
		{
			Application.OpenURL(gameURL);
		}
	}
}

/*
 * Fetches a banner's target, image and destination from a content server, then slides the banner
 * up from below the screen and opens the destination when pressed. Update drives the flow each
 * frame. It starts one loader coroutine at a time, guarded by wwwIsLoading, so the target is known
 * before the image and destination requests that use it. A failed request or an empty fromGame
 * sets giveUp and loading stops. Once the static gamehasStarted flag is set, each instance slides
 * back down and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Elnetec.Banner
{

	public class DynamBanCSharp : MonoBehaviour
	{
		public string forcePlatform;
		
		public bool editormode;
		
		private string url_base = "https://content.example/app_dynamic_content/banners/";
		
		public string fromGame;
		public UnityWebRequest www;
		public bool wwwIsLoading = false;
		public bool giveUp = false;
		public AudioClip audioClick;
		private string UrlExtras = string.Empty;
		
		public string url_target_source;
		public string target;
		public bool haveTarget;

		public string url_image_source;
		public bool imageIsLoaded;
		public Texture2D buttonTexture;

		public string url_destination_source;
		public string url_destination_url;
		public bool haveDestination;

		RaycastHit hit;

		public bool isDone;
		public float posy;
		public int speed;
		
		public GameObject banneranimObject;

		/// <summary>
		/// Shared by all banners; setting it switches each one from loading to sliding out.
		/// </summary>
		public static bool gamehasStarted = false;
		


		void Start()
		{
			// A viewport y of -0.3 is below the bottom edge. The slide-in raises it to -0.04 and
			// the slide-out returns it to -0.3.
			posy = -0.3f;
			editormode = Application.platform.ToString().Contains("Editor");
			// Start runs before the first Update, so the language parameter is in place before any
			// request URL is built.
			UrlExtras = UrlExtras + "&l=" + Localization.LanguageCode.Current;
		}

		void Update()
		{
			// Pins the animated object to the left edge at viewport height posy, 4 units in front
			// of the camera.
			banneranimObject.transform.position = Camera.main.ViewportToWorldPoint(new Vector3(0,posy,4));
			if (gamehasStarted) {
				
				// A banner that never slid in is still at -0.3 and is destroyed at once. With
				// speed 10 a shown banner drops 0.01 per frame, about 26 frames from -0.04.
				if (posy <= -0.3) {
					Destroy (gameObject);
				} else {
					posy -= 0.001f * speed;
				}
			}else if (!isDone && !giveUp) {
				if (fromGame.Length == 0) {
					isDone = true;
					giveUp = true;
					Debug.Log ("Unable to load banner! Reason: fromGame not set in he editor!");
				}

				if (!haveTarget && !giveUp && !wwwIsLoading) {
					// StartCoroutine runs the loader up to its first yield straight away, so
					// wwwIsLoading is already true when the next checks run and at most one
					// request starts per frame.
					StartCoroutine ("tryToLoadTarget");
				}

				if (haveTarget && !imageIsLoaded && !giveUp && !wwwIsLoading) {
					StartCoroutine ("tryToLoadImage");
				}

				if (haveTarget && !haveDestination && !giveUp && !wwwIsLoading) {
					StartCoroutine ("tryToLoadDestination");
				}

				if (!isDone) {
					if (imageIsLoaded && haveDestination) {
							gameObject.GetComponent<Renderer> ().material.mainTexture = buttonTexture;
							gameObject.GetComponent<Renderer> ().material.mainTexture.filterMode = FilterMode.Bilinear;
							gameObject.GetComponent<Renderer> ().material.mainTexture.wrapMode = TextureWrapMode.Clamp;
							gameObject.GetComponent<Renderer> ().enabled = true;
							// Slide-in steps are ten times smaller than slide-out steps. With
							// speed 10 the banner rises 0.001 per frame, so the 0.26 climb takes
							// about 260 frames.
							if (posy <= -0.04f) {
								posy += 0.0001f * speed;
							} else {
								isDone = true;
							}
					}
				}
			}
		}

		IEnumerator tryToLoadTarget()
		{
			// A non-empty forcePlatform wins. Otherwise the lower-cased runtime platform is used,
			// replaced by ios when running in the editor.
			string currentPlatform = forcePlatform.Length > 0 ? forcePlatform : Application.platform.ToString().ToLower();
			if (editormode && forcePlatform.Length <= 0) {
				currentPlatform = "ios";
			}
			url_target_source = url_base + "?t=target" + "&f=unity" + "&fg=" + fromGame + "&v=2" + "&p=" + currentPlatform + UrlExtras;

			print ("Looking for banner target at URL: " + url_target_source);
			wwwIsLoading = true;
			www = UnityWebRequest.Get (url_target_source);
			yield return www.SendWebRequest ();

			// Only a network error or a 404 counts as failure here; any other response stores its
			// body as the target.
			if (!www.isNetworkError && www.responseCode != 404) {
				print (www.responseCode);
				target = www.downloadHandler.text;
				haveTarget = true;
				print ("Found target: " + target);
			} else {
				print ("error getting target from '" + url_target_source +"', error: " + www.error + ", response code: " + www.responseCode);
				giveUp = true;
			}
			wwwIsLoading = false;
		}

		IEnumerator tryToLoadImage()
		{
			string currentPlatform = forcePlatform.Length > 0 ? forcePlatform : Application.platform.ToString().ToLower();
			if (editormode && forcePlatform.Length <= 0) {
				currentPlatform = "ios";
			}
			url_image_source = url_base + "?t=image" + "&f=unity" + "&fg=" + fromGame + "&v=2" + "&p=" + currentPlatform + "&tgt=" + target + UrlExtras;
			url_image_source += "&w=" + Screen.currentResolution.width;
			url_image_source += "&h=" + Screen.currentResolution.height;
			url_image_source += "&dpi=" + Screen.dpi;
			
			print ("Looking for banner image at URL: " + url_image_source);
			wwwIsLoading = true;
			www = UnityWebRequestTexture.GetTexture (url_image_source);
			yield return www.SendWebRequest ();

			// Only a network error counts as failure. Then giveUp halts loading and the renderer
			// never receives the texture.
			if (!www.isNetworkError) {
				buttonTexture = ((DownloadHandlerTexture)www.downloadHandler).texture;
				imageIsLoaded = true;
				print ("Found image");
			} else {
				print ("error getting image from '" + url_image_source +"', error: " + www.error + ", response code: " + www.responseCode);
				giveUp = true;
			}
			wwwIsLoading = false;
		}

		IEnumerator tryToLoadDestination()
		{
			string currentPlatform = forcePlatform.Length > 0 ? forcePlatform : Application.platform.ToString().ToLower();
			if (editormode && forcePlatform.Length <= 0) {
				currentPlatform = "ios";
			}
			url_destination_source = url_base + "?t=destination" + "&f=unity" + "&fg=" + fromGame + "&v=2" + "&p=" + currentPlatform + "&tgt=" + target + UrlExtras;
			print ("Looking for banner destination at URL: " + url_destination_source);
			wwwIsLoading = true;
			www = UnityWebRequest.Get (url_destination_source);
			yield return www.SendWebRequest ();

			if (!www.isNetworkError) {
				url_destination_url = www.downloadHandler.text;
				haveDestination = true;
				print ("Found destination: " + url_destination_url);
			} else {
				print ("error getting destination from '" + url_destination_source +"', error: " + www.error + ", response code: " + www.responseCode);
				giveUp = true;
			}
			wwwIsLoading = false;
		}

		public void ButtonExecute()
		{
			GetComponent<AudioSource>().PlayOneShot(audioClick);
			// Needs an AudioSource on the same object; opens the destination text from the server
			// as a URL.
			Application.OpenURL(url_destination_url);
		}
	}
}

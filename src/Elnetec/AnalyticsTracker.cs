using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using Firebase.Analytics;
using UnityEngine.SceneManagement;
using DarkTonic.MasterAudio;

namespace Elnetec {
	public class AnalyticsTracker : MonoBehaviour {
		public static string ScreenNameLogPrefixStatic = string.Empty;
		public static string CurrentMap = string.Empty;
		static string CurrentlyTrackedLevel = string.Empty;

		public bool DebugOutput;
        public static AnalyticsTracker Tracker;
        public bool DisableAutoSceneTracking;
        public string[] SceneAutoLogDiscard;
		public bool DisableTrackingInEditor = true;
		public string ScreenNameLogPrefix = string.Empty;

		public static bool FullVersionWasUnlocked = false;

		public static int NumberOfUnlockedSegments = 0;
		public static int NumberOfUnlockedCrossings = 0;
		public static int NumberOfResidentialHouses = 0;
		public static int NumberOfInstitutionalHouses = 0;
		public static int NumberOfParks = 0;
		
		void Awake() {
			DontDestroyOnLoad(gameObject);

            if (Tracker == null) {
                Tracker = this;
            } else {
                Debug.LogWarning("Two AnalyticsTrackers, this is not supported! Destroying second one");
                if (!DisableAutoSceneTracking) SceneManager.sceneLoaded -= LevelWasLoaded;
                Destroy(gameObject);
                return;
            }

			ScreenNameLogPrefixStatic = ScreenNameLogPrefix;
        }

		void Start() {
            if (!DisableAutoSceneTracking) SceneManager.sceneLoaded += LevelWasLoaded;
        }

		static public void TrackUserTypeProperty() {
#if !UNITY_EDITOR
			FirebaseAnalytics.SetUserProperty("user_type", GetUserType());
#endif
		}

        void LevelWasLoaded(Scene scene, LoadSceneMode m) {
			if (System.Array.IndexOf(SceneAutoLogDiscard, SceneManager.GetActiveScene().name) == -1) { //Not a discarded scene
				TrackScreen(SceneManager.GetActiveScene().name);
				Debug.Log("Tracking scene: " + SceneManager.GetActiveScene().name);
            } else {
                Debug.Log("NOT tracking scene: " + SceneManager.GetActiveScene().name);
            }
        }

        static public void TrackEvent(string customEventName) {
#if !UNITY_EDITOR
			TrackEvent(customEventName, new Dictionary<string, object>());
#endif
		}

		static void AddCustomAttributes(ref Dictionary<string, object> attributes) {
		}

		/// <summary>
		/// Convert a custom attributes dictionary to a parameter array for Firebase logging.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		static Parameter[] GetCustomAttributesAsParameterArray(Dictionary<string, object> eventData) {
			List<Parameter> objects = new List<Parameter>();

			objects.Add(new Parameter("user_type", GetUserType()));
			
			foreach (KeyValuePair<string, object> kvp in eventData) {
				string val = kvp.Value.ToString();
				int attemptInt = 0;
				if (int.TryParse(val, out attemptInt)) {
					objects.Add(new Parameter(kvp.Key, attemptInt));
				} else {
					objects.Add(new Parameter(kvp.Key, val));
				}
			}

			return objects.ToArray();
		}

		static string GetUserType() {
			return LimitedVersionManager.FullVersionWasUnlocked == false ? "free" : "full";
		}

		static public void TrackAddToCart(string data) {
			if (Tracker == null) { return; }

			//The item being added to the cart.
			List<Parameter> items = new List<Parameter>();
			items.Add(new Parameter(FirebaseAnalytics.ParameterQuantity, 1));
			items.Add(new Parameter(FirebaseAnalytics.ParameterItemId, 1));
			items.Add(new Parameter(FirebaseAnalytics.ParameterItemName, "Unlock full version"));
			items.Add(new Parameter(FirebaseAnalytics.ParameterItemCategory, "Unlock"));
			items.Add(new Parameter(FirebaseAnalytics.ParameterItemLocationId, data));
			FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventAddToCart, items.ToArray());
		}

		static public void TrackBeginCheckout() {
			if (Tracker == null) { return; }

			FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventBeginCheckout);
		}

		static public void TrackSelection(string parameterContentType, string parameterItemID) {
			if (Tracker == null) { return; }

			List<Parameter> items = new List<Parameter>();
			items.Add(new Parameter(FirebaseAnalytics.ParameterContentType, parameterContentType));
			items.Add(new Parameter(FirebaseAnalytics.ParameterItemId, parameterItemID));
			FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventSelectContent, items.ToArray());
		}

		bool isInt(string text) {
			int temp;
			if( int.TryParse(text, out temp) ) {
				return true;
			}
			else {
				return false;
			}
		}

		static public void TrackEvent(string customEventName, IDictionary<string, object> eventData) {
			if (Tracker == null) {
				return;
			}

			//Log custom game event to Firebase
			var customParams = new Dictionary<string,object>(eventData);
			var parameters = GetCustomAttributesAsParameterArray(customParams);
			FirebaseAnalytics.LogEvent(customEventName, parameters);

			//Log custom game event to unity analytics
			var unityArgs = new Dictionary<string,object>(eventData);
			AddCustomAttributes(ref unityArgs);
			UnityEngine.Analytics.Analytics.CustomEvent(customEventName, unityArgs);

			//Log custom game event to fabric
			Fabric.Answers.Answers.LogCustom(customEventName, unityArgs);
		}

		static public void TrackScreen(string screenName = "") {
			if (Tracker == null) { return; }

#if !UNITY_EDITOR
			if (string.IsNullOrEmpty(screenName)) {
				screenName = SceneManager.GetActiveScene().name;
			}
			FirebaseAnalytics.SetCurrentScreen(screenName, null);

			if (!string.IsNullOrEmpty(CurrentlyTrackedLevel)) {
				Fabric.Answers.Answers.LogLevelEnd(CurrentlyTrackedLevel);
			}
			CurrentlyTrackedLevel = screenName;
#endif
		}
		
		static public void TrackTransaction(string transactionId, string name, string storeProductId, string productId, decimal price, string currency, string receipt = "", string category = "", string signature = "") {
			if (Tracker == null) { return; }
            
            Dictionary<string,object> dict = new Dictionary<string, object>();
			AddCustomAttributes(ref dict);
            Fabric.Answers.Answers.LogPurchase(price, currency, true, name, "Unlock", storeProductId, dict);
		}
	}
}

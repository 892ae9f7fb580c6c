/*
 * Records, once per install, search ads attribution as Firebase Analytics user properties. Start
 * checks a PlayerPrefs flag and either parses an inspector-supplied JSON string or asks the native
 * bridge to call LogAttributionData back by GameObject name. LogAttributionData parses the JSON
 * into AttributionData, sets the source plus any non-empty campaign, ad name and keyword, then
 * stores the flag so later launches skip the check.
 */
using Firebase.Analytics;
using UnityEngine;

public class SearchAdsAttribution : MonoBehaviour
{

    [Header ("Settings")]
    public bool Disable;
    public bool UseDebugJsonResult;
    public bool DebugOutput;
    public bool ResetLocalStorageEveryRun;
    [TextArea (5, 5)]
    public string DebugJsonResult = "{\n\t\"CampaignName\": \"campaign namn\",\n\t\"CreativeName\": \"ad name\",\n\t\"Keyword\": \"used keywords\"\n}";

    [Header ("Properties")]
    public string PropertySource = "appstore";
    public string PropertyNameSource = "ad_source", PropertyNameCampaign = "ad_campaign", PropertyNameAdName = "ad_name", PropertyNameKeyword = "ad_keyword";

    /// <summary>
    /// PlayerPrefs key whose value above zero marks the check as done.
    /// </summary>
    private const string LocalStoragePropertyName = "appstore_attribution_checked";

    void Start()
    {
		if (ResetLocalStorageEveryRun)
			PlayerPrefs.DeleteKey (LocalStoragePropertyName);
		
        if (DebugOutput)
            Debug.Log ("[SearchAdsAttribution] Plugin version: " + CheckSearchAdsAttribution.PluginVersion + ", disabled: " + Disable);

        if (Disable) return;

        var attributionCheckAlreadyDone = PlayerPrefs.GetInt (LocalStoragePropertyName, 0) > 0;
        if (attributionCheckAlreadyDone) {
			if (DebugOutput)
				Debug.Log ("[SearchAdsAttribution] Search ads attribution already logged, aborting");
			return;
        }
        else {
			if (DebugOutput)
				Debug.Log ("[SearchAdsAttribution] Search ads attribution not done before");
        }

        if (UseDebugJsonResult) {
            LogAttributionData (DebugJsonResult);
        }
        else {
			if (DebugOutput)
				Debug.Log ("[SearchAdsAttribution] Calling native code to check search ads attribution");
			
            // The native side finds this object by its name and calls the method by name, so
            // renaming either breaks the callback; on other platforms nothing calls back and the
            // flag stays unset.
            CheckSearchAdsAttribution.CheckForSearchAdsAttributionWithCallback (gameObject.name, "LogAttributionData", DebugOutput);
        }
    }

    void LogAttributionData(string jsonString)
    {
        if (DebugOutput)
            Debug.Log ("[SearchAdsAttribution] LogAttributionData called with data: " + jsonString);

        try {
            // JsonUtility fills fields by matching key names, so keys must be CampaignName,
            // CreativeName and Keyword; missing keys leave fields null.
            var result = JsonUtility.FromJson<AttributionData> (jsonString);
            if (DebugOutput)
                Debug.Log ("[SearchAdsAttribution] Received json Object:\nCampaign: " + result.CampaignName + "\nCreative: " + result.CreativeName + "\nKeyword: " + result.Keyword);

            // Debug JSON is only parsed and logged: no properties are set and the flag is not
            // stored, so it runs again each launch.
            if (!UseDebugJsonResult) {
                // A campaign named literally "CampaignName" is treated as test data; nothing is
                // recorded, but the flag is still set below.
                if (result.CampaignName == "CampaignName") {
                    if (DebugOutput)
                        Debug.Log("[SearchAdsAttribution] Received json data contained only Apple test data, not tracking");
                }
                else
                {
                    FirebaseAnalytics.SetUserProperty (PropertyNameSource, PropertySource);
                    if (!string.IsNullOrEmpty (result.CampaignName)) {
                        FirebaseAnalytics.SetUserProperty (PropertyNameCampaign, result.CampaignName);
                    }
                    if (!string.IsNullOrEmpty (result.CreativeName)) {
                        FirebaseAnalytics.SetUserProperty (PropertyNameAdName, result.CreativeName);
                    }
                    if (!string.IsNullOrEmpty (result.Keyword)) {
                        FirebaseAnalytics.SetUserProperty (PropertyNameKeyword, result.Keyword);
                    }
                }

                PlayerPrefs.SetInt (LocalStoragePropertyName, 1);
                if (DebugOutput)
                    Debug.Log ("[SearchAdsAttribution] Done with tracking attribution for source: " + PropertySource);
            }
        }
         catch (System.Exception e) {
            // A parse failure leaves the flag unset, so the check is retried on the next launch.
            Debug.LogError ("[SearchAdsAttribution] Error parsing json string, message: " + e.Message);
        }
    }

    [System.Serializable]
    public struct AttributionData
    {
        public string CampaignName;
        public string CreativeName;
        public string Keyword;
    }
}

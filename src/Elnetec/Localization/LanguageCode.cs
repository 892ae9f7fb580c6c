/*
 * Keeps the chosen language code in PlayerPrefs and, on Start, guesses one from the device
 * language and a country-code web request. CheckForLanguageCoroutine orders the two sources, and
 * GetLanguageByIPCoroutine hands its answer back through the static languageByIP field. A code is
 * only written when a source yields a non-blank value, so an earlier choice survives when both
 * fail.
 */
using Elnetec.Utilities;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Elnetec.Localization
{
    public class LanguageCode : MonoBehaviour
    {
        /// <summary>
        /// Entry 0 is the fallback used by Current and by the final check. IP replies must equal an
        /// entry exactly, and the device mapping returns codes from this list, such as "se" for
        /// Swedish.
        /// </summary>
        public static string[] SupportedLanguages = new string[] { "en", "fr", "se", "de", "dk", "no", "fi", "es" };

        /// <summary>
        /// Static and shared by all instances; null means no reply yet or a network error, empty
        /// means an unsupported reply.
        /// </summary>
        static string languageByIP = null;

        public static string Current
        {
            get { return PlayerPrefs.GetString(("LanguageCode"), SupportedLanguages[0]); }
            set
            {
                Debug.Log("LanguageCode = " + value);
                PlayerPrefs.SetString(("LanguageCode"), value);
            }
        }

        private static string GetLanguageByDeviceSetting()
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.English:
                    return "en";
                case SystemLanguage.Swedish:
                    return "se";
                case SystemLanguage.Danish:
                    return "dk";
                case SystemLanguage.German:
                    return "de";
                case SystemLanguage.Norwegian:
                    return "no";
                case SystemLanguage.Finnish:
                    return "fi";
                case SystemLanguage.Spanish:
                    return "es";
                case SystemLanguage.French:
                    return "fr";
                default:
                    // Any other system language yields empty, which callers treat as no answer.
                    return string.Empty;
            }
        }

        IEnumerator GetLanguageByIPCoroutine()
        {
            // Cleared first so a value from an earlier request can't be mistaken for this one's
            // result.
            languageByIP = null;
            UnityWebRequest www = UnityWebRequest.Get("https://content.example/app_dynamic_content/utils/get-country-code/");

            yield return www.SendWebRequest();

            if (www.isNetworkError)
            {
                Debug.Log("UnityWebRequest error: " + www.error);
            }
            else if (www.downloadHandler.text.Length >= 0)
            {
                languageByIP = www.downloadHandler.text;

                // Exact match: a reply like "FR" or one with a trailing newline is not in the list
                // and gets cleared.
                if (Array.IndexOf(SupportedLanguages, languageByIP) < 0)
                {
                    Debug.Log("[LanguageCode] Language by ip detected unsupported language: " + languageByIP);
                    languageByIP = string.Empty;
                }
            }
        }

        IEnumerator CheckForLanguageCoroutine()
        {
            Debug.Log("[LanguageCode] Detected detecting language");

            // On English devices the IP lookup is tried first and the device setting, which then
            // gives "en", is the fallback; other devices reverse the order.
            if (Application.systemLanguage == SystemLanguage.English)
            {
                Debug.Log("[LanguageCode] System language is English");

                yield return StartCoroutine(GetLanguageByIPCoroutine());

                if (!languageByIP.IsEmpty())
                {
                    Debug.Log("[LanguageCode] Detected language by ip: " + languageByIP);
                    Current = languageByIP;
                }
                else
                {
                    var languageByDevice = GetLanguageByDeviceSetting();

                    if (!languageByDevice.IsEmpty())
                    {
                        Debug.Log("[LanguageCode] Detected language by device setting: " + languageByDevice);
                        Current = languageByDevice;
                    }
                }
            }
            else
            {
                Debug.Log("[LanguageCode] System language is not English");
                var languageByDevice = GetLanguageByDeviceSetting();

                if (!languageByDevice.IsEmpty())
                {
                    Debug.Log("[LanguageCode] Detected language by device setting: " + languageByDevice);
                    Current = languageByDevice;
                }
                else
                {
                    yield return StartCoroutine(GetLanguageByIPCoroutine());

                    if (!languageByIP.IsEmpty())
                    {
                        Debug.Log("[LanguageCode] Detected language by ip: " + languageByIP);
                        Current = languageByIP;
                    }
                }
            }

            // Only catches a stored value that is blank, since the getter already defaults when no
            // key exists.
            if (Current.IsEmpty())
            {
                Debug.Log("[LanguageCode] No current language set, using default");
                Current = SupportedLanguages[0];
            }
        }

        void Start()
        {
            StartCoroutine(CheckForLanguageCoroutine());
        }
    }
}

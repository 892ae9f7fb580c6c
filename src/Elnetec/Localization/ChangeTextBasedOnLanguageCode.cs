/*
 * Sets this GameObject's Text from the first Texts entry whose code roughly matches the language,
 * on Awake and on each SetLanguageCode call; Check, from the inspector context menu, logs unknown
 * codes and supported languages with no entry.
 */
using System;
using Elnetec.Utilities;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Elnetec.Localization
{
    [Serializable]
    public class TextBasedOnLanguageCode
    {
        public string LanguageCode;
        [TextArea]
        public string Text;
    }

    public class ChangeTextBasedOnLanguageCode : MonoBehaviour
    {
        public TextBasedOnLanguageCode[] Texts;

        public void SetLanguageCode(string languageCode)
        {
            foreach (var text in Texts)
            {
                if (text.LanguageCode.RoughlyEquals(languageCode))
                {
                    // A blank entry still ends the search, so that language keeps whatever text
                    // the component already had.
                    if (!text.Text.IsEmpty())
                    {
                        GetComponent<Text>().text = text.Text;
                    }

                    break;
                }
            }
        }

        void Awake()
        {
            // Runs once; later changes to LanguageCode.Current need another SetLanguageCode call.
            SetLanguageCode(LanguageCode.Current);
        }

        [ContextMenu("Check")]
        public void Check()
        {
            foreach (var text in Texts)
            {
                // Exact, case-sensitive match, unlike RoughlyEquals: "EN" is reported here yet
                // matches at runtime.
                if (!LanguageCode.SupportedLanguages.Contains(text.LanguageCode))
                {
                    Debug.LogError("Unsupported language code: " + text.LanguageCode, this);
                }
            }

            var languages = Texts.Select(t => t.LanguageCode).ToArray();

            foreach (var language in LanguageCode.SupportedLanguages)
            {
                if (!languages.Contains(language))
                {
                    Debug.LogError("Missing language: " + language, this);
                }
            }
        }
    }
}

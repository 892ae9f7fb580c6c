/*
 * Swaps the sprite on this GameObject's Image by language, on Awake and on each SetLanguageCode
 * call, using the first Sprites entry whose code matches.
 */
using System;
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Elnetec.Localization
{
    [Serializable]
    public class SpriteBasedOnLanguageCode
    {
        public string LanguageCode;
        public Sprite Sprite;
    }

    public class ChangeImageBasedOnLanguageCode : MonoBehaviour
    {
        public SpriteBasedOnLanguageCode[] Sprites;

        public void SetLanguageCode(string languageCode)
        {
            foreach (var sprite in Sprites)
            {
                if (sprite.LanguageCode.RoughlyEquals(languageCode))
                {
                    GetComponent<Image>().sprite = sprite.Sprite;

                    // Later duplicates are ignored; with no match the sprite stays as it was.
                    break;
                }
            }
        }

        void Awake()
        {
            SetLanguageCode(LanguageCode.Current);
        }
    }
}

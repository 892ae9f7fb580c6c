/*
 * Builds the label and ribbon that follow the language, and the two more-games banners. Both
 * banners are tied to scene.Intro.OnBannerLeaving, so scene.Intro must exist before this runs.
 * When the intro's banner leaves, the canvas banner's Hide runs and the static
 * DynamBanCSharp.gamehasStarted turns true. The corner object gets only a BannerPos and its sprite
 * here.
 */
using Elnetec.Banner;
using Elnetec.Localization;
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Elnetec.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The texts and images that follow the stored language, and the more-games banners: the canvas banner (hidden
        /// when the intro's banner leaves), the older world banner with its hold button (leaving when the intro's banner
        /// leaves), and the corner kept at the camera's bottom-left.
        /// </summary>
        static partial void BuildBanners(MainScene scene)
        {
            var canvas = new GameObject("MoreGamesCanvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            var image = UI<RawImage>("MoreGamesBanner", canvas.transform);
            ((RectTransform)image.transform).anchoredPosition = new Vector2(160f, 120f);
            var banner = image.gameObject.AddComponent<MoreGamesBanner>();
            banner.FromGame = "elnetec";
            banner.OffscreenOffset = new Vector2(-500f, 0f);
            // Moving in and moving out use the same ease-in-out curve, each over half a second.
            banner.MovingIn = new CurveAndDuration(AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), 0.5f);
            banner.MovingOut = new CurveAndDuration(AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), 0.5f);
            banner.BannerImage = image;
            var hold = image.gameObject.AddComponent<PressAndHoldButton>();
            hold.RequiredDuration = 1f;
            // Holding the banner image for one second calls the banner's OnPressAndHold.
            hold.OnPressAndHoldEvent.AddListener(banner.OnPressAndHold);
            scene.Intro.OnBannerLeaving.AddListener(banner.Hide);

            var label = UI<Text>("Label", image.transform);
            label.text = "More games";
            // The label starts in English and lists eight language codes, each with its own text.
            label.gameObject.AddComponent<ChangeTextBasedOnLanguageCode>().Texts = new[]
            {
                new TextBasedOnLanguageCode { LanguageCode = "en", Text = "More games" },
                new TextBasedOnLanguageCode { LanguageCode = "fr", Text = "Plus de jeux" },
                new TextBasedOnLanguageCode { LanguageCode = "se", Text = "Fler spel" },
                new TextBasedOnLanguageCode { LanguageCode = "de", Text = "Mehr Spiele" },
                new TextBasedOnLanguageCode { LanguageCode = "dk", Text = "Flere spil" },
                new TextBasedOnLanguageCode { LanguageCode = "no", Text = "Flere spill" },
                new TextBasedOnLanguageCode { LanguageCode = "fi", Text = "Lisää pelejä" },
                new TextBasedOnLanguageCode { LanguageCode = "es", Text = "Más juegos" }
            };
            var ribbon = UI<Image>("Ribbon", image.transform);
            ribbon.sprite = new Sprite("ribbon_en");
            // Only four languages have ribbon sprites. The "en" entry reuses the sprite set just
            // above, so the default ribbon and the English ribbon are the same object.
            ribbon.gameObject.AddComponent<ChangeImageBasedOnLanguageCode>().Sprites = new[]
            {
                new SpriteBasedOnLanguageCode { LanguageCode = "en", Sprite = ribbon.sprite },
                new SpriteBasedOnLanguageCode { LanguageCode = "fr", Sprite = new Sprite("ribbon_fr") },
                new SpriteBasedOnLanguageCode { LanguageCode = "se", Sprite = new Sprite("ribbon_se") },
                new SpriteBasedOnLanguageCode { LanguageCode = "de", Sprite = new Sprite("ribbon_de") }
            };

            var corner = Object<BannerPos>("MoreGamesCorner");
            corner.gameObject.AddComponent<SpriteRenderer>().sprite = new Sprite("more_games_corner");

            var dynamBan = Object<DynamBanCSharp>("DynamBan");
            dynamBan.fromGame = "elnetec";
            dynamBan.speed = 100;
            dynamBan.banneranimObject = dynamBan.gameObject;
            dynamBan.audioClick = new AudioClip("banner_click", 0.2f);
            // The renderer exists but starts disabled.
            dynamBan.gameObject.AddComponent<SpriteRenderer>().enabled = false;
            dynamBan.gameObject.AddComponent<AudioSource>();
            // With its center at (1.5, 0.75) and a size of (3, 1.5), the box spans local x 0 to 3
            // and y 0 to 1.5.
            var collider = dynamBan.gameObject.AddComponent<BoxCollider>();
            collider.center = new Vector3(1.5f, 0.75f, 0f);
            collider.size = new Vector3(3f, 1.5f, 1f);
            dynamBan.gameObject.AddComponent<ButtonActionCSharp>().WaitTime = 1f;
            // The flag is static, so it is set back to false on each build. Without this, a value
            // left by an earlier build would carry over.
            DynamBanCSharp.gamehasStarted = false;
            scene.Intro.OnBannerLeaving.AddListener(() => DynamBanCSharp.gamehasStarted = true);
        }
    }
}

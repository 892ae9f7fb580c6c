// Stand-in for the ZendaTra rate-prompt plug-in's RateBox; not the real plug-in.
using UnityEngine;

namespace ZendaTra
{
    public class RateBox
    {
        private static RateBox instance;

        public static RateBox Instance
        {
            get { return instance ?? (instance = new RateBox()); }
        }

        public RateBoxSettings Settings { get; set; } = new RateBoxSettings();
        public IAlertPlatformAdapter PlatformAdapter { get; set; } = new DeviceAlertAdapter();

        public void Show()
        {
            var alert = new Alert("Do you like the game?", "Please take a moment to rate it. Thank you for your support!", PlatformAdapter);
            alert.Buttons.Add(new AlertButton("Rate now", OpenStorePage));
            alert.Buttons.Add(new AlertButton("Later", null));
            alert.Buttons.Add(new AlertButton("Never", null));
            alert.Show();
        }

        private void OpenStorePage()
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);
        }
    }
}

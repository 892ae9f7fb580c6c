// Stand-in for the ZendaTra rate-prompt plug-in's Alert; not the real plug-in.
using System.Collections.Generic;

namespace ZendaTra
{
    public class Alert
    {
        private readonly IAlertPlatformAdapter platformAdapter;

        public Alert(string title, string message, IAlertPlatformAdapter platformAdapter)
        {
            Title = title;
            Message = message;
            this.platformAdapter = platformAdapter;
        }

        public string Title { get; set; }
        public string Message { get; set; }
        public List<AlertButton> Buttons { get; } = new List<AlertButton>();
        public AlertAndroidOptions AndroidOptions { get; set; } = new AlertAndroidOptions();
        public bool IsShowing { get; private set; }

        public void Show()
        {
            IsShowing = true;
            platformAdapter.SetOnDismiss(() => IsShowing = false);
            platformAdapter.Show(this);
        }

        public void Dismiss()
        {
            platformAdapter.Dismiss();
        }
    }
}

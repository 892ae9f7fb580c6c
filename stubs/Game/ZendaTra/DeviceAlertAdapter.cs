// Stand-in for the device's native alert dialog behind the ZendaTra rate prompt; not the real thing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZendaTra
{
    public class DeviceAlertAdapter : IAlertPlatformAdapter
    {
        public static readonly List<Alert> ShownAlerts = new List<Alert>();

        private Action onDismiss;

        public Alert Current { get; private set; }

        public void SetOnDismiss(Action action)
        {
            onDismiss = action;
        }

        public void Show(Alert alert)
        {
            Current = alert;
            ShownAlerts.Add(alert);
            Debug.Log("[Alert] Shown: " + alert.Title + " - " + alert.Message + " [" + string.Join(" | ", alert.Buttons.ConvertAll(button => button.Title)) + "]");
        }

        public void Dismiss()
        {
            if (Current == null)
            {
                return;
            }
            Debug.Log("[Alert] Dismissed: " + Current.Title);
            Current = null;
            if (onDismiss != null)
            {
                onDismiss();
            }
        }

        public void HandleEvent(string name, string value)
        {
            if (name == "ButtonClicked")
            {
                Press(value);
            }
            else if (name == "Dismissed")
            {
                Dismiss();
            }
        }

        // Presses the button with this title (or, failing that, this index), then dismisses.
        public bool Press(string title)
        {
            var button = Current == null ? null : Current.Buttons.Find(candidate => candidate.Title == title);
            int index;
            if (button == null && Current != null && int.TryParse(title, out index) && index >= 0 && index < Current.Buttons.Count)
            {
                button = Current.Buttons[index];
            }
            if (button == null)
            {
                Debug.Log("[Alert] No button to press: " + title);
                return false;
            }
            var alert = Current;
            Debug.Log("[Alert] Pressed: " + button.Title);
            if (button.Handler != null)
            {
                button.Handler();
            }
            // The handler may have dismissed this alert or shown another one already.
            if (Current == alert)
            {
                Dismiss();
            }
            return true;
        }
    }
}

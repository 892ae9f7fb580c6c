/*
 * Contract to show or dismiss an Alert, register a dismiss callback, and receive named string
 * events.
 */
using System;

namespace ZendaTra
{
    public interface IAlertPlatformAdapter
    {
        void SetOnDismiss(Action action);
        void Show(Alert alert);
        void Dismiss();
        void HandleEvent(string name, string value);
    }
}

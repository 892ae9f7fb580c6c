/*
 * Holds alert options for Android, whose Cancelable flag starts from the static DefaultCancelable
 * at construction, and alert buttons that pair a title with a handler.
 */
using System;



namespace ZendaTra
{
public class AlertAndroidOptions
{
    public static bool DefaultCancelable = true;

	public AlertAndroidOptions()
	{
		Cancelable = DefaultCancelable;
	}

    public bool Cancelable { get; set; } 
}

public class AlertButton 
{
    public AlertButton(string title, Action handler)
    {
        Title = title;
        Handler = handler;
    }

    public String Title { get; private set; }
    public Action Handler { get; private set; }


}
}

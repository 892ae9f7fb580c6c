/*
 * Bridges to a native iOS function that checks search ads attribution and later sends the result
 * to a named GameObject method; on other platforms the call does nothing.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class CheckSearchAdsAttribution : MonoBehaviour
{

    public static string PluginVersion = "1.0";

    [DllImport ("__Internal")]
    private static extern void _CheckForSearchAdsAttributionWithCallback(string callbackGameObjectName, string callbackMethodName, bool debugOutput);

    public static void CheckForSearchAdsAttributionWithCallback(string callbackGameObjectName, string callbackMethodName, bool debugOutput)
	{
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
            _CheckForSearchAdsAttributionWithCallback(callbackGameObjectName, callbackMethodName, debugOutput);
		}
	}

}

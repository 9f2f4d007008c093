// Stand-in for the Google Universal Analytics plug-in: each hit is printed through Debug.Log; nothing is sent anywhere.
using UnityEngine;

public class GoogleUniversalAnalytics
{
    private static GoogleUniversalAnalytics _instance;

    public static GoogleUniversalAnalytics Instance
    {
        get { return _instance ?? (_instance = new GoogleUniversalAnalytics()); }
    }

    public void sendEventHit(string category, string action, string label, int value)
    {
        Debug.Log("Analytics: " + category + " / " + action + " / " + label + " / " + value);
    }
}

using UnityEngine;

/// <summary>
/// Opens its web page outside the app.
/// </summary>
public class WebViewOpener : MonoBehaviour
{
    public string url;

    public void webViewUrlOpen()
    {
        Application.OpenURL(url);
    }
}

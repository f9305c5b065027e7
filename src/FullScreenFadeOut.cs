using UnityEngine;

/// <summary>
/// Full-screen black fade used around screen changes. Show fades to black and Hide fades back,
/// each calling back once the fade is done; the static calls need the scene's one instance.
/// </summary>
public class FullScreenFadeOut : MonoBehaviour
{
    public delegate void FadeOutCallback();

    private static FullScreenFadeOut instance;

    public CanvasGroup canvasGroup;
    public GameObject loadingIndicator;
    public float fadeDuration = 0.25f;

    private float targetAlpha;
    private FadeOutCallback pendingCallback;
    private bool fading;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Fades to black, then calls back.
    /// </summary>
    public static void Show(FadeOutCallback callback)
    {
        instance.loadingIndicator.SetActive(false);
        instance.StartFade(1.0f, callback);
    }

    /// <summary>
    /// As Show, with the loading indicator shown until the next Hide.
    /// </summary>
    public static void ShowLoading(FadeOutCallback callback)
    {
        instance.loadingIndicator.SetActive(true);
        instance.StartFade(1.0f, callback);
    }

    /// <summary>
    /// Fades back from black, then calls back.
    /// </summary>
    public static void Hide(FadeOutCallback callback)
    {
        instance.StartFade(0.0f, callback);
    }

    /// <summary>
    /// A new request replaces one still running: the fade turns to the new target and only the
    /// new callback is called.
    /// </summary>
    private void StartFade(float alpha, FadeOutCallback callback)
    {
        targetAlpha = alpha;
        pendingCallback = callback;
        fading = true;
    }

    void Update()
    {
        if (!fading)
        {
            return;
        }

        canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, targetAlpha, Time.deltaTime / fadeDuration);
        if (canvasGroup.alpha == targetAlpha)
        {
            fading = false;
            if (targetAlpha == 0.0f)
            {
                loadingIndicator.SetActive(false);
            }

            // Cleared before the call, since the callback often starts the next fade.
            FadeOutCallback callback = pendingCallback;
            pendingCallback = null;
            if (callback != null)
            {
                callback();
            }
        }
    }
}

/*
 * Replaces a Text component's string with its translation, keeping the first string it found as
 * the key.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILocTextLabel : MonoBehaviour
{
    private bool hasCachedText = false;

    public string cachedText
    {
        get;
        private set;
    }

    private void Start()
    {
        RefreshText();
    }

    public void RefreshText()
    {
        Text text = GetComponent<Text>();
        if (text != null)
        {
            // Only the first call captures the key, so a later refresh translates the original
            // string and not an already translated one.
            if (!hasCachedText)
            {
                cachedText = text.text;
                hasCachedText = true;
            }

            text.text = LocManager.Translate(cachedText, LocManager.Category.Game);
        }
    }
}

using UnityEngine;

/// <summary>
/// Switches the language and refreshes every localised label in the scene.
/// </summary>
public class LocNotifier : MonoBehaviour
{
    public void ChangeToNextLanguage()
    {
        LocManager.Instance.NextLanguage();
    }

    /// <summary>
    /// Inactive labels are refreshed too, so hidden screens show the new language when opened.
    /// </summary>
    public void RefreshAllLocalizedText()
    {
        foreach (UILocTextLabel label in Resources.FindObjectsOfTypeAll<UILocTextLabel>())
        {
            label.RefreshText();
        }
    }
}

using UnityEngine;

/// <summary>
/// Asks the player's age; the answer decides what the age-gated buttons show. It shows and hides
/// as the other popups do.
/// </summary>
public class AgeGatePopup : PopupNeedCoins {

    public void OnOverAgePressed()
    {
        Answer(true);
    }

    public void OnUnderAgePressed()
    {
        Answer(false);
    }

    /// <summary>
    /// The answer is saved before the buttons refresh, since they read it back.
    /// </summary>
    private void Answer(bool overAge)
    {
        PlayerSaveData.SetAgeGateAnswer(overAge);
        LegoBatmanUI.OnAgeChanged();
        Hide();
    }
}

using UnityEngine;

/// <summary>
/// Hides the button it sits on unless the player has answered the age gate as over age.
/// </summary>
public class AgeGateButtonDisabler : MonoBehaviour
{
    void Start()
    {
        Refresh();
    }

    public void Refresh()
    {
        gameObject.SetActive(PlayerSaveData.IsOverAge());
    }
}

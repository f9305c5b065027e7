using UnityEngine;

/// <summary>
/// Tutorial highlight for the grapple point ahead. The state is static so the tutorial can set it
/// while the HUD is hidden; the instance on the HUD shows it.
/// </summary>
public class HUDGrapplePoint : MonoBehaviour
{
    private static HUDGrapplePoint instance;
    private static bool showTutorial;

    public GameObject tutorialHighlight;

    //-----------------------------------------------------------------------------------

    void Awake()
    {
        instance = this;
    }

    //-----------------------------------------------------------------------------------

    void OnDestroy()
    {
        instance = null;
    }

    //-----------------------------------------------------------------------------------

    void OnEnable()
    {
        tutorialHighlight.SetActive(showTutorial);
    }

    //-----------------------------------------------------------------------------------

    public static void Reset()
    {
        SetTutorial(false);
    }

    //-----------------------------------------------------------------------------------

    public static void BeginTutorial()
    {
        SetTutorial(true);
    }

    //-----------------------------------------------------------------------------------

    public static void HideTutorial()
    {
        SetTutorial(false);
    }

    //-----------------------------------------------------------------------------------

    private static void SetTutorial(bool show)
    {
        showTutorial = show;
        if (instance != null)
        {
            instance.tutorialHighlight.SetActive(show);
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// In-game overlay: distance and studs of the run, the boss health bar, and the pause and
/// vehicle buttons.
/// </summary>
public class HUD : MonoBehaviour
{
    private static HUD instance;

    [Header("Run")]
    public Text distanceText;
    public Text studsText;

    [Header("Buttons")]
    public GameObject pauseButton;
    public GameObject vehicleButton;

    [Header("Boss")]
    public GameObject bossHealthBar;
    public Transform bossHealthFill;
    public Text bossHealthText;
    public Animator bossHealthAnimator;

    private Player player;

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

    /// <summary>
    /// The pause button is left as it is: the tutorial may already have hidden it.
    /// </summary>
    public void Launch(Player player)
    {
        this.player = player;
        gameObject.SetActive(true);
        bossHealthBar.SetActive(false);

        // The tutorial run hands the vehicle over at its end (PowerUpTutorial calls
        // ActivateVehicle), so the vehicle starts available only once the tutorial was shown.
        ActivateVehicle(PlayerSaveData.HasTutorialBeenDisplayed());
    }

    //-----------------------------------------------------------------------------------

    public void Exit()
    {
        gameObject.SetActive(false);
    }

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// Called after a continue and after an area transition; a boss brought back with the revive
    /// shows its bar again through TriggerBoss.
    /// </summary>
    public void Revive(Player player)
    {
        this.player = player;
        bossHealthBar.SetActive(false);
    }

    //-----------------------------------------------------------------------------------

    void Update()
    {
        distanceText.text = Mathf.FloorToInt(player.distance) + "m";
        studsText.text = player.studs.ToString();

        if (bossHealthBar.activeSelf && player.endlessRunner.currentBoss != null)
        {
            float health = Mathf.Clamp01(player.endlessRunner.currentBoss.GetComponent<BossInterface>().CurrentHealthPercentage());
            Vector3 scale = bossHealthFill.localScale;
            bossHealthFill.localScale = new Vector3(health, scale.y, scale.z);
            bossHealthText.text = Mathf.RoundToInt(health * 100.0f) + "%";
        }
    }

    //-----------------------------------------------------------------------------------

    public void TriggerBoss(BossData boss)
    {
        bossHealthBar.SetActive(true);
        bossHealthAnimator.SetTrigger("In");
    }

    //-----------------------------------------------------------------------------------

    public void OnBossDefeated()
    {
        bossHealthBar.SetActive(false);
    }

    //-----------------------------------------------------------------------------------

    public static void BossReceivedDamage()
    {
        instance.bossHealthAnimator.SetTrigger("Hit");
    }

    //-----------------------------------------------------------------------------------

    public void ShowPauseButton(bool show)
    {
        pauseButton.SetActive(show);
    }

    //-----------------------------------------------------------------------------------

    public void ActivateVehicle(bool enable)
    {
        vehicleButton.SetActive(enable);
    }

    //-----------------------------------------------------------------------------------

    public void OnPauseButtonPressed()
    {
        // A hidden button cannot be pressed (the tutorial hides it).
        if (!pauseButton.activeSelf)
        {
            return;
        }

        player.endlessRunner.OnPause();
    }

    //-----------------------------------------------------------------------------------

    public void OnVehicleButtonPressed()
    {
        // A hidden button cannot be pressed.
        if (!vehicleButton.activeSelf)
        {
            return;
        }

        player.StartPowerUp(PowerUpType.Vehicle);
    }
}

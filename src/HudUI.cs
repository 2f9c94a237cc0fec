using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public delegate void HudUIEvent();

/// <summary>
/// In-game HUD on the root object "HudUI": the pause button, the hero's health bar, the round coins,
/// the potions and the clip of the current weapon, shown by the QuiverManager named after it. Show and
/// Hide switch only the panel, so this object stays active and FindObjectOfType finds it next round.
/// </summary>
public class HudUI : MonoBehaviour
{
    public static event HudUIEvent GAME_PAUSED;

    [SerializeField]
    private GameObject panel;

    [SerializeField]
    private Button pauseButton;

    [SerializeField]
    private Image healthBar;

    [SerializeField]
    private Text healthText;

    [SerializeField]
    private Transform headIcon;

    [SerializeField]
    private Text coinsText;

    [SerializeField]
    private Text potionsText;

    // One per weapon with a clip, each named after its weapon.
    [SerializeField]
    private List<QuiverManager> quivers;

    [SerializeField]
    private Text quiverText;

    private QuiverManager currentQuiver;

    private double maxHealth;

    private void Awake()
    {
        // Nothing else listens to WeaponThrown: every shot of a clip weapon empties one slot here.
        Weapon.WeaponThrown += OnWeaponThrownHandler;
        GameData.PotionsChanged += OnPotionsChangedHandler;
        // Quitting to the main menu from the pause menu ends the round: the HUD goes with it.
        PauseUI.SHOW_MAIN_MENU += Hide;
    }

    /// <summary>
    /// The panel is active in the scene so that the QuiverManagers under it wake up; the HUD then
    /// stays hidden until the first round shows it.
    /// </summary>
    private void Start()
    {
        pauseButton.onClick.AddListener(OnPauseClickHandler);
        Hide();
    }

    private void OnPauseClickHandler()
    {
        if (GAME_PAUSED != null)
        {
            GAME_PAUSED();
        }
    }

    /// <summary>
    /// Also re-enables the pause button, which the last round's end disabled.
    /// </summary>
    public void Show()
    {
        panel.SetActive(true);
        pauseButton.interactable = true;
        OnPotionsChangedHandler(GameData.Instance.Potions);
    }

    public void Hide()
    {
        panel.SetActive(false);
    }

    public void ActivatePause(bool active)
    {
        pauseButton.interactable = active;
    }

    /// <summary>
    /// Takes the hero's full health; the bar shows later values as a share of it.
    /// </summary>
    public void StartHealthBar(double maxHealth)
    {
        this.maxHealth = maxHealth;
        ChangeHealthUI(maxHealth);
    }

    public void ChangeHealthUI(double health)
    {
        float fill = 0f;
        if (maxHealth > 0)
        {
            fill = Mathf.Clamp((float)(health / maxHealth), 0f, 1f);
        }
        healthBar.fillAmount = fill;
        healthText.text = System.Math.Max(0, System.Math.Round(health)) + "/" + System.Math.Round(maxHealth);
    }

    /// <summary>
    /// The HUD keeps no per-enemy UI: each enemy carries its own health bar (its "Base/Scaler"
    /// children), so there is nothing to remove here.
    /// </summary>
    public void CleanEnemy()
    {
    }

    public void OnCoinsChangedHandler(int coins)
    {
        coinsText.text = coins.ToString();
    }

    private void OnPotionsChangedHandler(int potions)
    {
        potionsText.text = potions.ToString();
    }

    /// <summary>
    /// Refills every clip from its weapon's data.
    /// </summary>
    public void ResetQuiver()
    {
        foreach (QuiverManager quiver in quivers)
        {
            quiver.InitializeData();
        }
        UpdateQuiverText();
    }

    /// <summary>
    /// Shows only the clip of the named weapon; a weapon without one leaves no clip shown.
    /// </summary>
    public void OnWeaponsSwitchedHandler(string weaponName)
    {
        currentQuiver = null;
        foreach (QuiverManager quiver in quivers)
        {
            bool current = quiver.name == weaponName;
            quiver.gameObject.SetActive(current);
            if (current)
            {
                currentQuiver = quiver;
            }
        }
        UpdateQuiverText();
    }

    private void OnWeaponThrownHandler(Weapon weapon)
    {
        foreach (QuiverManager quiver in quivers)
        {
            if (quiver.name == weapon.Name)
            {
                quiver.OnWeaponThrow();
            }
        }
        UpdateQuiverText();
    }

    public void QuiverFiller()
    {
        if (currentQuiver != null)
        {
            currentQuiver.QuiverFiller();
        }
        UpdateQuiverText();
    }

    private void UpdateQuiverText()
    {
        quiverText.text = currentQuiver != null ? QuiverCounter + "/" + MaxQuiver : string.Empty;
    }

    public int QuiverCounter
    {
        get { return currentQuiver != null ? currentQuiver.QuiverCounter : 0; }
    }

    public int MaxQuiver
    {
        get { return currentQuiver != null ? currentQuiver.MaxQuiver : 0; }
    }

    // The three targets sit on the screen-space canvas: their positions are screen points.
    public Transform HeadIcon
    {
        get { return headIcon; }
    }

    public Transform CoinsText
    {
        get { return coinsText.transform; }
    }

    public Transform PotionsText
    {
        get { return potionsText.transform; }
    }

    private void OnDestroy()
    {
        Weapon.WeaponThrown -= OnWeaponThrownHandler;
        GameData.PotionsChanged -= OnPotionsChangedHandler;
        PauseUI.SHOW_MAIN_MENU -= Hide;
    }
}

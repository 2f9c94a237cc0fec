/*
 * Pause popup built on PopupBase. It opens when the HUD raises GAME_PAUSED and remembers in
 * lastAction which button closed it. Once the close sequence reaches Closed, it plays a tap sound
 * and raises the event that matches that action.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DragonBones;

public delegate void PauseUIEvent();

public class PauseUI : PopupBase {
    public static event PauseUIEvent GAME_UN_PAUSED;
    public static event PauseUIEvent REPLAY;
    public static event PauseUIEvent SHOW_MAIN_MENU;
    public static event PauseUIEvent SHOW_SETTING_MENU;

    #region MONOBEHAVIOUR METHODS

    protected override void InitializeEvents() {
        HudUI.GAME_PAUSED += ShowPopup;
    }

    private void ShowPopup() {
        Show();
        // Doubles the armature playback speed after Show has fetched the animation.
        animator.timeScale = 2f;
    }

    protected override void Shown() {
        base.Shown();
        // This runs after StaticState has enabled every button, so it limits the first button to
        // being usable only once node 1 is cleared.
        buttons[0].interactable = NodesManager.Instance.GetNodeById(1).Cleared;
    }

    #endregion

    #region CLICK HANDLERS

    public void HideUI() {
        lastAction = "unpause";
        Hide();
    }

    public void Replay() {
        lastAction = "replay";
        Hide();
    }

    /// <summary>
    /// Settings opens over the pause popup without hiding it, and Closed has no case for this
    /// action.
    /// </summary>
    public void Settings() {
        lastAction = "settings";
        SFXManager.Instance.PlaySoundTap();

        if (SHOW_SETTING_MENU != null) {
            SHOW_SETTING_MENU();
        }
    }

    public void ShowLevelSelection() {
        lastAction = "level_selection";
        Hide();
    }

    #endregion

    #region INHERITANCE

    /// <summary>
    /// lastAction decides the outcome; level selection also asks rootUI for the main menu when one
    /// was given.
    /// </summary>
    protected override void Closed() {        
        base.Closed();
        switch (lastAction) {
            case "unpause":
                SFXManager.Instance.PlaySoundTap();

                if (GAME_UN_PAUSED != null) {
                    GAME_UN_PAUSED();
                }
                break;
            case "replay":
                SFXManager.Instance.PlaySoundTap();

                if (REPLAY != null) {
                    REPLAY();
                }
                break;
            case "level_selection":
                SFXManager.Instance.PlaySoundTap();

                if (SHOW_MAIN_MENU != null) {
                    SHOW_MAIN_MENU();
                }

                if(rootUI != null) {
                    rootUI.ShowMainMenu();
                }
                break;
        }        
    }

    protected override void RemoveEvents() {  
        base.RemoveEvents();
        HudUI.GAME_PAUSED -= ShowPopup;
    }

    #endregion
}

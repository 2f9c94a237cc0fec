using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bar of NPC cards in the game HUD. Its NPCCard children are named after the helpers. Show
/// activates the card of each unlocked helper, every enemy killed fills the shown cards with its
/// elixir points, and a click on a charged card summons its helper (NPCCard.DispatchEvent, which
/// calls NPCManager.Generate). Hide resets and hides the cards. The bar object itself stays
/// active, so MainChar finds it at each round start.
/// </summary>
public class NPCHudUI : MonoBehaviour
{
    [SerializeField]
    private List<NPCCard> cards;

    /// <summary>
    /// Cards currently on the bar; none while the bar is hidden.
    /// </summary>
    private List<NPCCard> shownCards = new List<NPCCard>();

    private void Awake()
    {

        // Subscribed once for the life of the bar, before any MainChar subscribes, so a replay
        // from the pause menu hides the bar before the new round shows it.
        EnemyCharacter.Enemykilled += OnEnemyCharacterKilledHandler;
        PauseUI.REPLAY += Hide;
        PauseUI.SHOW_MAIN_MENU += Hide;
    }

    /// <summary>
    /// Shows the bar with the card of each unlocked helper. A card that was not on the bar starts
    /// empty; a card already shown keeps its elixir.
    /// </summary>
    public void Show()
    {
        List<string> unlocked = NPCManager.Instance.UnlockedNpcList;
        foreach (NPCCard card in cards)
        {
            bool wanted = unlocked.Contains(card.name);
            bool onBar = shownCards.Contains(card) && card.gameObject.activeSelf;
            if (!wanted)
            {
                if (onBar)
                {
                    HideCard(card);
                }
                continue;
            }
            if (onBar)
            {
                continue;
            }
            // Activate only acts on an inactive card.
            if (card.gameObject.activeSelf)
            {
                card.gameObject.SetActive(false);
            }
            card.Activate = true;
            card.Reset();
            if (!shownCards.Contains(card))
            {
                shownCards.Add(card);
            }
        }
    }

    /// <summary>
    /// Empties and hides every card; the bar object stays active.
    /// </summary>
    public void Hide()
    {
        foreach (NPCCard card in cards)
        {
            if (shownCards.Contains(card) || card.gameObject.activeSelf)
            {
                HideCard(card);
            }
        }
        shownCards.Clear();
    }

    private void HideCard(NPCCard card)
    {
        // Stops the ready shake and makes the button non-interactable.
        card.Reset();
        card.gameObject.SetActive(false);
        shownCards.Remove(card);
    }

    /// <summary>
    /// Each enemy killed fills the shown cards with its elixir points; NPCCard.Fill caps the fill.
    /// </summary>
    private void OnEnemyCharacterKilledHandler(IEnemyCharacter enemy, Weapon weapon, Vector3 position)
    {
        if (enemy.ElixierPoints <= 0)
        {
            return;
        }
        foreach (NPCCard card in shownCards)
        {
            card.Fill(enemy.ElixierPoints);
        }
    }

    private void OnDestroy()
    {
        EnemyCharacter.Enemykilled -= OnEnemyCharacterKilledHandler;
        PauseUI.REPLAY -= Hide;
        PauseUI.SHOW_MAIN_MENU -= Hide;
    }
}

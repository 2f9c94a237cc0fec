/*
 * Shows a popup that counts up to twice the coins won, closes itself, and reports the doubled
 * total through DOUBELED_UP_COINS when closed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public delegate void CoinsDoubleUpUIEvent(int total);

public class CoinsDoubleUpUI : PopupBase {

    public static event CoinsDoubleUpUIEvent DOUBELED_UP_COINS;

    [SerializeField]
    private Text scoreToDisplay;

    protected int doubeledScore;
    protected override void InitializeEvents()
    {
        GameWinUI.DOUBELED_UP += ShowPopup;
    }

    private void ShowPopup(int val)
    {
        // For example, a win of 150 is displayed and reported as 300.
        doubeledScore = val * 2;
        Show();
        // The text stays hidden until Shown, which reveals it with a 0.5-second numeral scramble
        // and invokes Closing 2 seconds later.
        scoreToDisplay.enabled = false;
    }

    protected override void Shown()
    {
        base.Shown();
        if (scoreToDisplay != null)
        {
            scoreToDisplay.enabled = true;
            scoreToDisplay.DOText(doubeledScore.ToString(), 0.5f, true, ScrambleMode.Numerals);
            Invoke("Closing", 2);
        }
    }

    protected override void Closed()
    {
        base.Closed();
        if(DOUBELED_UP_COINS != null)
        {
            DOUBELED_UP_COINS(doubeledScore);
        }
    }

    protected override void RemoveEvents()
    {
        base.RemoveEvents();
        GameWinUI.DOUBELED_UP -= ShowPopup;
    }
}

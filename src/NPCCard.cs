/*
 * NPCCard is a spawn card that charges over time. Fill adds points, and once the fill reaches the
 * character's Cost the button becomes interactable and the card pulses. DispatchEvent broadcasts
 * the static NPCCard_Clicked event and asks NPCManager to generate the NPC. Every subscribed card
 * then deducts that cost from its own fill. The Activate setter performs the one-time setup and
 * subscription.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using BitStrap;

public delegate void NPCCardEvent(string objectName, int cost, NPCCard source);

public class NPCCard : MonoBehaviour {
	[SerializeField] private Image fillImage;
	[SerializeField] private Text textValue;

	private INPCCharacter myChar;
	private float currentFill;
	private Button button;

	public NPCHudUI npcHud;

	public static event NPCCardEvent NPCCard_Clicked;
	
	private bool readyShown;
	
	void Start () {
		// Cards start hidden, and only the Activate setter reveals them.
		gameObject.SetActive (false);
	}

	public void DispatchEvent () {
		// Clicks on a card that is not yet charged are ignored.
		if (currentFill >= myChar.Cost) {
			readyShown = false;
			transform.DOPunchScale (new Vector3 (1, 1, 1), 0);	
			string objectName = gameObject.name;
			if (NPCCard_Clicked != null) {
				NPCCard_Clicked (objectName, myChar.Cost, this);
			}
			Singleton<NPCManager>.Instance.Generate(objectName);
		}
	}

	void OnNPCCardClickdHandler (string objectName, int cost, NPCCard source) {
		transform.DOKill ();
		readyShown = false;
		if (fillImage != null) {
			// This runs on every subscribed card, not only the clicked one. If card A costing 3 is
			// clicked while card B holds 4, B drops to 1.
			currentFill -= cost;
			if (currentFill <= 0) {
				currentFill = 0;
				button.interactable = false;
			}
			// fillAmount is the grey overlay, so 1 means empty and 0 means ready. With cost 4 and
			// fill 1, it is 0.75.
			float newFill = 1 - (currentFill / myChar.Cost);
			fillImage.DOKill ();
			fillImage.fillAmount = newFill;
		}
	}

	public void Fill (int elixierPoints = 1) {
		if (!Activate) {
			return;
		}
		currentFill += elixierPoints;
		// Fill is capped at ElixierFillTime, not at Cost.
		if (currentFill >= GameData.Instance.ElixierFillTime) {
			currentFill = GameData.Instance.ElixierFillTime;	
		}
		// The flag makes the ready effect play once per charge; a click on any card clears it.
		if (currentFill >= myChar.Cost && !readyShown) {
			button.interactable = true;
			transform.DOPunchScale (new Vector3(1.25f, 1.25f, 1.25f), 0.25f).OnComplete (() => {
				// The 999-second shake runs until DOKill on a click or Reset stops it.
				transform.DOShakePosition (999, 1, 10, 90, false, true);
			});
			readyShown = true;
		}
		float newFill = 1 - (currentFill / myChar.Cost);
		fillImage.DOKill ();
		fillImage.DOFillAmount (newFill, 0.2f).SetEase (Ease.Linear);
	}

	public bool Activate {
		get {
			return gameObject.activeSelf;
		}
		// Only an inactive card gets set up; it is subscribed to clicks once.
		set {
			// The value is only applied to an inactive card. Setting false on an inactive card
			// still runs the setup.
			if (!gameObject.activeSelf) {
				if (fillImage == null) {
					fillImage = transform.Find ("grayScale").GetComponent<Image> ();	
				}

				if (textValue == null) {
					textValue = transform.Find ("Text").GetComponent<Text> ();
				}
				button = GetComponent<Button> ();
				myChar = Singleton<NPCManager>.Instance.GetNpcCharacterByName(name);
				textValue.text = myChar.Cost.ToString ();
				currentFill = 0;
				float newFill = 1 - (currentFill / myChar.Cost);
				fillImage.DOKill ();
				fillImage.DOFillAmount (newFill, 0.2f).SetEase (Ease.Linear);
				button.interactable = false;
				gameObject.SetActive (value);
				// Removing before adding keeps a card from being subscribed twice.
				NPCCard_Clicked -= OnNPCCardClickdHandler;
				NPCCard_Clicked += OnNPCCardClickdHandler;
			}
		}
	}

	public void Reset () {
		fillImage = transform.Find ("grayScale").GetComponent<Image> ();	
		button = GetComponent<Button> ();
		readyShown = false;
		transform.DOKill ();
		currentFill = 0;
		fillImage.DOKill ();
		// A full overlay shows the card as empty. The card stays active.
		fillImage.fillAmount = 1;
		button.interactable = false;
	}

	void OnDestroy () {
		// The event is static, so a destroyed card must unsubscribe or it stays referenced.
		NPCCard_Clicked -= OnNPCCardClickdHandler;
	}
}

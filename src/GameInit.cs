/*
 * Sets up each round and keeps the foreground and house-background DragonBones animations in step
 * with game events. Awake hides the object and subscribes to static events for kamikaze-bee
 * blasts, final waves, boss spawns and penguin freezes, and OnDestroy unsubscribes from the same
 * four. Start runs only on first activation: it caches both animation objects and plays the normal
 * state. StartRound activates the object, parses level data and then creates the player. A
 * kamikaze animation chains to breeze and then back to normal through loop-complete events.
 */
using UnityEngine;
using BitStrap;
using DragonBones;
using System.Collections.Generic;
using System.Collections;

public class GameInit : MonoBehaviour {

	[SerializeField]private MainChar mainChar;
    [SerializeField]private RootUI rootUI;
    [SerializeField]private UnityArmatureComponent _frontArmatureComponent;
    [SerializeField]private UnityArmatureComponent _houseArmatureComponent;
    [SerializeField]protected DragonBones.Animation _frontAnimator;
    [SerializeField]protected DragonBones.Animation _backAnimator;

    [HeaderAttribute("forground animation states")]
    [SerializeField] private string normal  = "Normal";
    [HeaderAttribute("forground animation states")]
    [SerializeField] private string kamakazee  = "Kamikazi_Drop";
    [HeaderAttribute("forground animation states")]
    [SerializeField] private string breez  = "Breeze";

    [SerializeField] private GameObject staticObjects;
    [SerializeField] private ParticleSystem particle;
	// ! -----------------------------------------
	// !  PRIVATE METHODS
	// ! -----------------------------------------

	void Awake() {
		// The object stays hidden until StartRound, but the event subscriptions below are already
		// live, so handlers can run before Start has cached the animators.
		gameObject.SetActive(false);
        KamikazeBee.BlastEvent += OnKamakazeBeeBlastHandler;
        EnemyManager.FinalWave += OnFinalWaveGenerated;
        // Final waves and boss spawns share one handler, which ignores its bool argument.
        EnemyManager.BossGenerated += OnFinalWaveGenerated;
        Penguin.PenguinFreezed += OnPenguineFreez;
	}

    void Start() {
        _frontAnimator = _frontArmatureComponent.armature.animation;
        _backAnimator = _houseArmatureComponent.armature.animation;
        // Only the front armature is listened to, so its loops alone drive transitions for both
        // layers. The HasEventListener check keeps the handler from being added twice.
        if (!_frontArmatureComponent.HasEventListener(DragonBones.EventObject.LOOP_COMPLETE)) _frontArmatureComponent.AddEventListener(DragonBones.EventObject.LOOP_COMPLETE, AnimationEventHandler);
        _frontAnimator.Play(normal);
        _backAnimator.Play(normal);
        

    }

    /// <summary>
    /// Runs the chain kamikaze, then breeze, then normal. Any other state keeps looping unchanged.
    /// </summary>
    protected virtual void AnimationEventHandler(string type, DragonBones.EventObject eventObject) {
        switch (type) {
            case DragonBones.EventObject.LOOP_COMPLETE:
                if (eventObject.animationState.name == kamakazee) {
                    _frontAnimator.Play(breez);
                    _backAnimator.Play(breez);
                }
                else if (eventObject.animationState.name == breez) {
                    _frontAnimator.Play(normal);
                    _backAnimator.Play(normal);
                }
                break;

            default:
                break;
            }
    }


    void OnKamakazeBeeBlastHandler(List<GameObject> enemies) {
        // A null or empty list neither shows effects nor triggers the kamikaze animation.
        if (enemies == null || enemies.Count == 0) {
            return;
        }
        foreach (GameObject obj in enemies) {
            obj.GetComponent<IEnemyCharacter>().ShowEffect(true);
        }
        _frontAnimator.Play(kamakazee);
        _backAnimator.Play(kamakazee);
        StopCoroutine(ShowEffect(enemies));
        StartCoroutine(ShowEffect(enemies));
    }

    /// <summary>
    /// After 0.4 seconds, turns the effect off on every enemy still alive. Destroyed objects
    /// compare equal to null in Unity, so they are skipped.
    /// </summary>
    IEnumerator ShowEffect(List<GameObject> enemies) {
        yield return new WaitForSeconds(0.4f);
        foreach (GameObject obj in enemies) {
            if (obj != null) obj.GetComponent<IEnemyCharacter>().ShowEffect(false);
        }
    }

    private void OnFinalWaveGenerated(bool generated) {
        // The null checks cover events that arrive before Start has run.
        if (_frontAnimator != null) _frontAnimator.Play(kamakazee);
        if (_backAnimator != null) _backAnimator.Play(kamakazee);
    }


	/// <summary>
	/// NPC, weapon and enemy data are parsed for the selected level before the player is created.
	/// Resetting the particle state clears any freeze left over from a previous round.
	/// </summary>
	public void StartRound() {
		gameObject.SetActive(true);
        if (staticObjects != null) staticObjects.SetActive(true);
		InitializeNpcData();
		InitializeWeaponsData();
		InitializeEnemyData();
		InitializePlayerData();
        if (rootUI != null) {
            rootUI.ShowRoundInfo();
            rootUI.ResetParticleState();
        }
        if (particle != null) particle.Stop();
	}

    private void OnPenguineFreez(bool freez) {
        rootUI.ShowParticles(freez);
        if (freez) particle.Play();
        else particle.Stop();
    }

	private void InitializePlayerData() {
		// The serialized field is used as the prefab. The clone gets a back-reference to this
		// object, while the MainChar property still returns the serialized field.
		MainChar mainChar = Instantiate(this.mainChar);
		mainChar.gameInit = this;
		mainChar.Initialize();
    }

	private void InitializeWeaponsData() {
		WeaponsManager.Instance.ParseData();
	}

	private void InitializeEnemyData() {
		Singleton<EnemyManager>.Instance.ParseData(RootUI.selectedLevel);
	}

	private void InitializeNpcData() {
		Singleton<NPCManager>.Instance.ParseData(RootUI.selectedLevel);
	}

	// ! -----------------------------------------
	// !  PUBLIC METHODS
	// ! -----------------------------------------

	public void Hide () {
		gameObject.SetActive(false);
	}
	

	public MainChar MainChar {
		get {
			return this.mainChar;
		}
	}

    void OnDestroy() {
        KamikazeBee.BlastEvent -= OnKamakazeBeeBlastHandler;
        EnemyManager.FinalWave -= OnFinalWaveGenerated;
        EnemyManager.BossGenerated -= OnFinalWaveGenerated;
        Penguin.PenguinFreezed -= OnPenguineFreez;
    }
}

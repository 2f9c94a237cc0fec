/*
 * The component plays a DragonBones animation on its own armature, by default "Multikill_Text". It
 * destroys its GameObject the first time an animation loop completes. Nothing runs until
 * Initialize is called.
 */
using DragonBones;
using UnityEngine;

public class MultikillReleaseScript : MonoBehaviour {
	[SerializeField] protected UnityArmatureComponent _armatureComponent;
	[SerializeField] protected Animation animator;

	void Awake() {
	}

	public void Initialize (string anim = "Multikill_Text") {
		_armatureComponent = GetComponent<UnityArmatureComponent>();

		if (_armatureComponent != null) {
			animator = _armatureComponent.armature.animation;
			// The listener is added before playing, so the first loop completion is not missed.
			_armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
			if (animator != null) {
				animator.Play(anim, -1);
			}
		}
	}

	void Start () {
	}

	protected virtual void AnimationEventHandler(string type, EventObject eventObject) {
		switch (type) {
		case EventObject.LOOP_COMPLETE:
			// Destroying the object here means the text stays on screen for exactly one loop.
			Destroy(gameObject);
			break;
		}
	}
}

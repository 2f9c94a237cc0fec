/*
 * Chicken is a melee NPC that alternates two punches. A trigger hit queues the enemy and plays one
 * punch. Each punch plays once, so a LOOP_COMPLETE reaches AnimationEventHandler. That handler
 * calls publishEvent, which either resumes walking or dispatches to the queued enemies and plays
 * the other punch. Finishing the appear animation enables walking, and finishing death removes the
 * object.
 */
using DragonBones;
using UnityEngine;

public class Chicken : NPCCharacter {
	[SerializeField] protected string lastPunch;
	[SerializeField] protected string UpperPunch = "Upperpunch";
	
	protected override void AnimationEventHandler (string type, EventObject eventObject) {
		switch (type) {
			case EventObject.START:
			break;
			case EventObject.LOOP_COMPLETE:
			if (eventObject.animationState.name == appear) {
				canMove = true;
				PlayState (walk, -1);
			} else if (eventObject.animationState.name == attack || eventObject.animationState.name == UpperPunch) {
				publishEvent (this);
			} else if (eventObject.animationState.name == death) {
				RemoveObject ();
			}
			break;
		}
	}

	protected override void OnTriggerEnter2D(Collider2D other) {
		// A chicken with no health left ignores new contacts.
		if (other.tag.Equals("enemy") && health > 0) {
			// These two bullet objects are tagged as enemies, but they do not start a melee
			// exchange.
			if (!other.name.Equals("FlyCharBullet") && !other.name.Equals("GunnerBullet")) {
				if (enemyColliders == null) {
					enemyColliders = new System.Collections.Generic.List<IEnemyCharacter> ();	
				}
				enemyColliders.Add (other.GetComponent<IEnemyCharacter> ());
				canMove = false;
				// lastPunch toggles between attack and UpperPunch. Starting from an unset value,
				// the sequence runs attack, UpperPunch, attack. Playing once (1) is what makes the
				// LOOP_COMPLETE arrive after each punch.
				if (lastPunch == attack) {
					lastPunch = UpperPunch;
					animator.Play (UpperPunch, 1);
					if (attackSound != null) {
						SFXManager.Instance.PlaySound (attackSound, false, false);
					}	
				} else {
					lastPunch = attack;
					animator.Play (attack, 1);
					if (attackSound != null) {
						SFXManager.Instance.PlaySound (attackSound, false, false);
					}
				}
			}
		}
	}

	protected override void publishEvent (INPCCharacter npcChar) {
		if (health > 0) {
			// An empty queue means nothing is left to hit, so the chicken walks on. Otherwise it
			// damages the queued enemies through DispatchToEnemy and throws the next alternating
			// punch.
			if (enemyColliders == null || enemyColliders.Count == 0) {
				canMove = true;
				animator.Play (walk, -1);
			} else {
				DispatchToEnemy (npcChar);

				canMove = false;
				if (lastPunch == attack) {
					lastPunch = UpperPunch;
					animator.Play (UpperPunch, 1);
					
				} else {
					lastPunch = attack;
					animator.Play (attack, 1);
				}

				if (attackSound != null) {
					SFXManager.Instance.PlaySound (attackSound, false, false);
				}
			}
		}
	}
}

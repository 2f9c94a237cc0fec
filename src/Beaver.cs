/*
 * Beaver reacts to ground enemies entering its trigger. Flying enemies are ignored. Every other
 * enemy-tagged collider with an IEnemyCharacter is added to enemyColliders, which stops movement
 * and starts the attack animation with its sound.
 */
using System.Collections.Generic;
using UnityEngine;
using DragonBones;

public class Beaver : NPCCharacter {
	
	
	protected override void OnTriggerEnter2D(Collider2D other) {
		if (other.tag.Equals("enemy")) {
			IEnemyCharacter enemy = other.GetComponent<IEnemyCharacter> ();
			if (enemy != null && !enemy.CanFly) {
				if (enemyColliders == null) {
					enemyColliders = new List<IEnemyCharacter> ();	
				}
				enemyColliders.Add (other.GetComponent<IEnemyCharacter> ());
				canMove = false;
				PlayState (attack, -1);
				if (attackSound != null) {
					SFXManager.Instance.PlaySound (attackSound, false, false);
				}
			}
		}
	}
}

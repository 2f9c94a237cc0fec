/*
 * Defines an enemy whose Create, after the base setup, shrinks the object to 0.8 scale whenever a
 * non-empty version string is passed.
 */
using UnityEngine;
using DragonBones;
using BitStrap;

public class MinionCharacter : EnemyCharacter {

    public override void Create (int DeadWeaponGiveAwayId = 0, int DeadWeaponGivAwayCount = 0, float moreHealth = 0, string version = "", bool positionOverride = false) {
        base.Create (DeadWeaponGiveAwayId, DeadWeaponGivAwayCount, moreHealth, version, positionOverride);
        if (version != string.Empty) {
            this.gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        }
    }

	
}

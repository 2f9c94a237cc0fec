/*
 * A falling projectile that explodes once it drops below y = 0. Initialize launches it with a
 * fixed velocity and reads its blast radius. Update then gathers every enemy collider in that
 * radius, spawns a Blast prefab above the impact point, hands it those enemies, raises BlastEvent
 * when any were caught, and destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public delegate void KamakazeBeeEvents(List<GameObject> enemiesAttacked);

public class KamikazeBee : Bullet
{
    protected float radius;
    public GameObject blast;
    public static event KamakazeBeeEvents BlastEvent;

    public override void Initialize(string nameOfWeapon)
    {
        base.Initialize(nameOfWeapon);

        if (rigid != null)
        {
            rigid.WakeUp();

            rigid.isKinematic = false;

            // Fixed launch of 10 units right and 10 down per second; with the collider off, the
            // bee hits nothing on the way and explodes only by height.
            rigid.velocity = new Vector2(10, -10);

            coll.enabled = false;
        }

		if (audioClip != null)
			SFXManager.Instance.PlaySound (audioClip);

        // The radius is looked up with the weapon's current level as a string key; for example,
        // level 2 reads ExtraData["radius"]["2"]. With no "radius" entry the radius is 2.
        if (weaponRef.ExtraData != null && weaponRef.ExtraData.ContainsKey("radius"))
        {
            Dictionary<string, object> detail = (Dictionary<string,object>)weaponRef.ExtraData["radius"];

            if (detail.ContainsKey(weaponRef.CurrentLevel.ToString()))
            {
                radius = (float)System.Convert.ToDouble(detail[weaponRef.CurrentLevel.ToString()]);
            }
        }
        else
        {
            radius = 2.0f;
        }
    }

    protected virtual void Update()
    {
        if (transform.position.y < 0)
        {
            Collider2D[] allColliders = Physics2D.OverlapCircleAll(transform.position, radius);
            List<GameObject> enemiesAttacked = new List<GameObject>();
            if (allColliders != null && allColliders.Length > 0)
            {
                foreach (var item in allColliders)
                {
                    var enemy = item.GetComponent<IEnemyCharacter>();
                    if (enemy != null)
                    {
                        enemiesAttacked.Add(item.gameObject);
                        enemy.EnableForHit();
                    }
                }
            }
            Vector2 pos = transform.position;
            pos.y += 3;
            // The blast appears 3 units above the point where the bee crossed y = 0.
            GameObject blastObject = Instantiate(blast, pos, Quaternion.identity);
            if (blastObject != null)
            {
                Camera.main.DOShakePosition(0.25f, 1f, 50, 200f);

                blastObject.GetComponent<Blast>().Initialize(ToString());
                blastObject.GetComponent<Blast>().SendEnemies(enemiesAttacked);
                if (enemiesAttacked.Count > 0)
                {
                    if (BlastEvent != null)
                        BlastEvent(enemiesAttacked);
                }


            }
            // Destroying the bee here ends its Update calls, so the explosion happens once.
            Destroy(gameObject);

        }
    }

    public override string ToString()
    {
        return "Kamikaze Bee";
    }

}

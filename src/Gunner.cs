/*
 * Ground shooter that alternates walking and firing. Create stores the forward and negated speeds
 * and schedules the first Attack after interval. Attack stops movement, plays the attack animation
 * and tweens a bullet to the nearest NPC or just above the main character, publishing the hit on
 * arrival. When the attack loop ends, WalkRandom resumes walking, picks a direction from the x
 * position and schedules the next Attack with Invoke. Remove cancels the pending call.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class Gunner : EnemyCharacter
{
    [SerializeField]
    private GameObject Bullet;

    private float backSpeed;
    private float origionalSpeed;
    protected override void AnimationEventHandler(string type, DragonBones.EventObject eventObject)
    {
        switch (type)
        {
            case "loopComplete":
                if (eventObject.animationState.name == attackState)
                    this.WalkRandom();
                else if (eventObject.animationState.name == deathState)
                {
                    RemoveGameObject();
                }

                break;
        }
    }

    public override void Create(int DeadWeaponGiveAwayId = 0, int DeadWeaponGivAwayCount = 0, float moreHealth = 0, string version = "", bool positionOverride = false)
    {
        base.Create(DeadWeaponGiveAwayId, DeadWeaponGivAwayCount, moreHealth, version, positionOverride);
        origionalSpeed = this.speed;
        backSpeed = -this.speed;
        Invoke("Attack", interval);
    }

    protected override void publishEvent(IEnemyCharacter enemy)
    {
        if (collidingWithMainChar)//depening on its movement and all..
            DispatchToMain(enemy);
        else
            DispatchToNPC(enemy);
    }

    /// <summary>
    /// Below x 2 it uses the negated speed, above x 5 the original speed, and in between the
    /// negated speed with a 1 in 5 chance. The next Attack comes after interval plus -0.5 to 1.5
    /// seconds, so an interval of 2 gives 1.5 to 3.5.
    /// </summary>
    protected void WalkRandom()
    {
        canMove = true;

        animator.Play(walkState, -1);
        float intervalVariation = UnityEngine.Random.Range(-0.5f, 1.5f);
        float time = interval + intervalVariation;

        if (transform.position.x < 2)
        {
            this.speed = backSpeed;
            Invoke("Attack", time); //after a random interval gunner will shoot..
        }
        else if (transform.position.x > 5)
        {
            this.speed = origionalSpeed;
            Invoke("Attack", time); //after a random interval gunner will shoot..

        }
        else
        {
            if (UnityEngine.Random.Range(0, 5) == 0)
            {
                this.speed = backSpeed;
                Invoke("Attack", time); //after a random interval gunner will shoot..
            }
            else
            {
                this.speed = origionalSpeed;
                Invoke("Attack", time); //after a random interval gunner will shoot..
            }

        }
    }

    protected override void Attack()
    {
        // While paused it skips the shot and goes through WalkRandom, which schedules Attack
        // again, so the cycle keeps ticking during pause.
        if (this.paused)
        {
            WalkRandom();
            return;
        }

        canMove = false;
        if (animator != null)
        {
            if (attackSound != null)
                SFXManager.Instance.PlaySound(attackSound);

            animator.Play(attackState, 1);

            Vector2 target = this.mainCharPos;
            target.y++;
            GameObject closestObject = GetClosestObject();
            // Any NPC found is targeted, whatever its distance, and appended to npcColliders;
            // without one the target is mainCharPos one unit higher.
            if (closestObject != null)
            {
                if (this.npcColliders == null)
                {
                    this.npcColliders = new System.Collections.Generic.List<INPCCharacter>();
                }
                this.npcColliders.Add(closestObject.GetComponent<INPCCharacter>());
                collidingWithMainChar = false;
                target = closestObject.transform.position;
            }
            else
            {
                collidingWithMainChar = true;
            }

            //gunner bullet will have dotween plugin
            var bullet = Instantiate(this.Bullet, this.transform.position, Quaternion.identity);
            bullet.name = "GunnerBullet";
            // The hit is published when the 0.2 second tween completes.
            bullet.transform.DOMove(target, 0.2f).OnComplete(
                delegate () // the Delegate
                {
                    publishEvent(this);
                    Destroy(bullet.gameObject);
                }
                );
        }
    }

    GameObject GetClosestObject()
    {
        GameObject[] gos;
        gos = GameObject.FindGameObjectsWithTag("NPC");

        GameObject closest = null;

        foreach (GameObject go in gos)
        {
            if (closest == null)
                closest = go;
            if (Vector3.Distance(transform.position, go.transform.position) <= Vector3.Distance(transform.position, closest.transform.position))
                closest = go;
        }
        return closest;
    }
    protected override void Remove()
    {
        // Cancelling the pending Invoke keeps Attack from firing once removal has begun.
        CancelInvoke("Attack");
        base.Remove();
    }
}

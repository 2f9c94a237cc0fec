/*
 * Ranged NPC that shoots at the nearest non-flying object tagged "enemy" to its right, holding two
 * bullets and reloading two at a time. Animation loop ends drive it: each finished walk, stand,
 * reload or attack loop calls CheckAndShoot, which fires, starts the reload animation or resumes
 * walking. The reload loop end adds the bullets.
 */
using UnityEngine;
using System.Collections.Generic;
using DragonBones;
using DG.Tweening;

public class Pig : NPCCharacter
{
    protected bool shoot;

    [SerializeField]
    string stand = "Standing";

    [SerializeField]
    string reload = "Reload";

    int bullets;

    public Bullet BulletRef;

    [SerializeField]
    Transform hand;

    [SerializeField]
    protected AudioClip reloadSound;

    public override void Create()
    {
        base.Create();
        shoot = false;
        bullets = 2;
        // The first check waits interval seconds; with interval 0 or less it waits instead for the
        // first appear or walk loop to end.
        if (interval > 0)
            Invoke("CheckAndShoot", interval);
    }
    /// <summary>
    /// Empty overrides, so trigger contacts cause no reaction from this character.
    /// </summary>
    protected override void OnTriggerEnter2D(Collider2D other)
    { }

    protected override void OnTriggerExit2D(Collider2D other)
    { }

    protected override void AnimationEventHandler(string type, DragonBones.EventObject eventObject)
    {
        switch (type)
        {
            case EventObject.LOOP_COMPLETE:
                if (eventObject.animationState.name == appear || eventObject.animationState.name == walk)
                {
                    canMove = true;
                    PlayState(walk);
                    CheckAndShoot();
                }
                else if (eventObject.animationState.name == stand || eventObject.animationState.name == reload || eventObject.animationState.name == attack)
                {
                    if (eventObject.animationState.name == reload)
                    {
                        // The two bullets arrive only when a reload loop completes, not when
                        // reload starts.
                        bullets += 2;
                    }
                    CheckAndShoot();
                }

                if (eventObject.animationState.name == death)
                {
                    RemoveObject();
                }
                break;
        }
    }

    protected override void publishEvent(INPCCharacter npcChar)
    {
    }

    void CheckAndShoot()
    {
        if (paused)
        {
            // While paused, the check is retried after another interval, which keeps the polling
            // alive.
            Invoke("CheckAndShoot", interval);
            return;
        }
       
        closestObject = GetClosestObject();

        if (closestObject != null)
        {
            float distance = closestObject.transform.position.x - transform.position.x;

            // A positive x difference means the target is to the right. A target at or left of the
            // pig, or an empty magazine, both lead to a reload.
            if (distance > 0 && bullets > 0)
            {
                StopAndAttack();
                Vector3 toPos = closestObject.transform.position;
                Vector2 forceVel = GetForceFrom(hand.transform.position, closestObject.transform.position);
                // Converts the aim vector to degrees; for example, a target 3 right and 3 up from
                // the hand gives 45.
                float theta = Mathf.Atan2(forceVel.y, forceVel.x) * 180 / Mathf.PI;
                Bullet bullet = CreateArrow(theta);
                // The hand-to-target vector is used directly as the launch velocity, with the
                // angle and the target's x plus 1 passed alongside.
                bullet.Throw(new Vector2(forceVel.x, forceVel.y), theta, toPos.x + 1);
                closestObject.GetComponent<IEnemyCharacter>().EnableForHit();
                bullets -= 1;
            }
            else
            {
                canMove = false;

                PlayState(reload);

                if (reloadSound != null)
                    SFXManager.Instance.PlaySound(reloadSound);
            } }
        else
        {
            canMove = true;
            PlayState(walk);
        }
    }

    void NextAction()
    {
        canMove = false;
        PlayState(stand);
    }

    Vector2 GetForceFrom(Vector3 fromPos, Vector3 toPos)
    {
        return (new Vector2(toPos.x, toPos.y) - new Vector2(fromPos.x, fromPos.y)) * 1;
    }

    Bullet CreateArrow(float angle)
    {
        Bullet bullet = Instantiate(BulletRef);
        // Each bullet is set up with the "M29" weapon data and starts at the hand, parented to it
        // and rotated to the aim angle.
        bullet.Initialize("M29");
        bullet.transform.SetParent(hand);
        bullet.transform.position = hand.transform.position;
        bullet.transform.eulerAngles = new Vector3(0, 0, angle);
        return bullet;
    }

    GameObject GetClosestObject()
    {
        GameObject[] gos;
        gos = GameObject.FindGameObjectsWithTag("enemy");

        List<GameObject> candidates = new List<GameObject>();
        for (int i = 0; i < gos.Length; i++)
        {
            IEnemyCharacter enemyCharacter = gos[i].GetComponent<IEnemyCharacter>();
            if (enemyCharacter != null && !enemyCharacter.CanFly)
                candidates.Add(gos[i]);
        }

        GameObject closest = null;
        foreach (GameObject go in candidates)
        {
            if (!closest)
                closest = go;
            // With <=, the later of two equally distant candidates wins; the first candidate only
            // seeds the comparison.
            if (Vector3.Distance(transform.position, go.transform.position) <= Vector3.Distance(transform.position, closest.transform.position))
            {
                    closest = go;
            }
        }
        return closest;
    }   
}

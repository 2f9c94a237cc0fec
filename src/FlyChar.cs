/*
 * Flying shooter. Create tweens it to a random point with movement off; when the tween ends it
 * enables movement and, for shooters, starts the Shoot loop. FlyUpdate drifts it in a random
 * direction, picked again every 0.5 to 1.5 seconds, and bounces it inside a fixed box. Shoot waits
 * interval plus up to a second, plays Attack, then fires a bullet tweened to an NPC or near the
 * main character, and the hit is published when the bullet arrives. The attack animation's loop
 * end turns movement back on.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class FlyChar : EnemyCharacter
{
    private float tChange;
    private float randomX;
    private float randomY;

    /// <summary>
    /// Drift box: on reaching an edge FlyUpdate reverses that direction component and clamps the
    /// position inside.
    /// </summary>
    private float maxX = 6f;
    private float minX = -4.5f;
    private float maxY = 3f;
    private float minY = -2f;

    [SerializeField]
    private GameObject Bullet;

    public override void Create(int DeadWeaponGiveAwayId = 0, int DeadWeaponGivAwayCount = 0, float moreHealth = 0, string version = "", bool positionOverride = false)
    {
        base.Create(DeadWeaponGiveAwayId, DeadWeaponGivAwayCount, moreHealth, version, positionOverride);
        canMove = false;

        if (walkSound != null)
            SFXManager.Instance.PlaySound(walkSound);

        float timeToMove = UnityEngine.Random.Range(1f, 1.5f);
        // The target x is 5 to 7 and y is -2 to 1, because the int overload of Random.Range
        // excludes its upper bound.
        this.transform.DOMove(new Vector3(UnityEngine.Random.Range(5, 8), UnityEngine.Random.Range(-2, 2), transform.position.z), timeToMove).OnComplete(
            delegate () // the Delegate
            {
                canMove = true;

                if (canShoot)
                    StartCoroutine("Shoot");
            }
            );
    }

    protected override void FlyUpdate()
    {
        if (paused)
            return;
        if (!canMove)
            return;
        // tChange starts at 0, so the first call picks a direction at once.
        if (Time.time >= tChange)
        {
            randomX = UnityEngine.Random.Range(-3f, 2f);
            randomY = UnityEngine.Random.Range(-3f, 2f);
            tChange = Time.time + UnityEngine.Random.Range(0.5f, 1.5f);
        }
        // Translate moves along the object's local axes. Each component is drawn from -3 to 2, so
        // the drift leans toward negative x and y.
        transform.Translate(new Vector3(randomX, randomY, 0f) * speed * Time.deltaTime);

        if (transform.position.x >= maxX || transform.position.x <= minX)
        {
            randomX = -randomX;
        }

        if (transform.position.y >= maxY || transform.position.y <= minY)
        {
            randomY = -randomY;
        }
        transform.position = new Vector3(Mathf.Clamp(transform.position.x, minX, maxX),
       Mathf.Clamp(transform.position.y, minY, maxY), transform.position.z);
    }

    protected override void AnimationEventHandler(string type, DragonBones.EventObject eventObject)
    {
        switch (type)
        {
            case "loopComplete":
                if (eventObject.animationState.name == attackState)
                {
                    if (animator != null)
                    {
                        // When an attack loop ends at zero health, the death animation plays, and
                        // the end of the death loop destroys the object.
                        if (health <= 0)
                            animator.Play(deathState, -1);
                        else
                            animator.Play(walkState, -1);
                    }
                    canMove = true;
                }
                else if (eventObject.animationState.name == deathState)
                {
                    RemoveGameObject();
                }


                break;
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
            // The comparison uses <=, so ties go to the later object; the method returns null when
            // no object is tagged NPC.
            if (Vector3.Distance(transform.position, go.transform.position) <= Vector3.Distance(transform.position, closest.transform.position))
                closest = go;
        }
        return closest;
    }

    private IEnumerator Shoot()
    {
        // Runs until OnDestroy stops it by name; while paused or dead, each cycle only waits.
        while (true)
        {
            yield return new WaitForSeconds(interval + UnityEngine.Random.Range(0f, 1f));
            if (paused || health <= 0)
                continue;
            else
            {
                canMove = false;
                Attack();//show laser attack..
                yield return new WaitForSeconds(0.1f);
                ShootToMainChar();//then shoot in parent
            }
        }
    }

    void ShootToMainChar()
    {
        GameObject closestObject = GetClosestObject();
        Vector2 targetPosition = mainCharPos;
        targetPosition.y += UnityEngine.Random.Range(0.5f, 1.5f);
        targetPosition.x += 1;
        if (closestObject != null)
        {
            // Only an NPC at least 2 units to the left draws the shot: it is appended to
            // npcColliders and the bullet goes to it. Otherwise the target is mainCharPos raised
            // 0.5 to 1.5 and shifted 1 to the right.
            float distance = this.transform.position.x - closestObject.transform.position.x;
            if (distance >= 2)//send flying bullet to the closest NPC
            {
                if (this.npcColliders == null)
                {
                    this.npcColliders = new System.Collections.Generic.List<INPCCharacter>();
                }
                this.npcColliders.Add(closestObject.GetComponent<INPCCharacter>());
                collidingWithMainChar = false;
                targetPosition = closestObject.transform.position;
            }
            else
            {
                collidingWithMainChar = true;
            }
        }
        else
        {
            collidingWithMainChar = true;
        }
        var bullet = Instantiate(Bullet, transform.position, Quaternion.identity);
        bullet.name = "FlyCharBullet";
        // The hit is published only when the 0.3 second tween ends, using the target chosen here.
        bullet.transform.DOMove(targetPosition, 0.3f).OnComplete(
            delegate () // the Delegate
            {
                publishEvent(this);
                Destroy(bullet.gameObject);
            }
            );
    }

    protected override void publishEvent(IEnemyCharacter enemy)
    {
        if (collidingWithMainChar)//depening on its movement and all..
            DispatchToMain(enemy);
        else
            DispatchToNPC(enemy);
    }

    public override string ToString()
    {
        return "FlyChar";
    }

    protected override void OnDestroy()
    {
        StopCoroutine("Shoot");
        base.OnDestroy();
    }
}

/*
 * Flying enemy that explodes on attack: Attack plays the sound, spawns the blast effect four units
 * above itself, publishes the hit once and removes itself 0.1 seconds later.
 */
using System.Collections;
using UnityEngine;

public class FlyBombCharacter : EnemyCharacter
{
    [SerializeField]
    private ArmatureComponentRemoveScript blast;
    [SerializeField]
    private const string DefaultState = "animtion0";

    protected override void Attack()
    {
        if (attackSound != null)
            SFXManager.Instance.PlaySound(attackSound);

        ArmatureComponentRemoveScript blastEffect = Instantiate(blast, new Vector2(this.transform.position.x, this.transform.position.y + 4), Quaternion.identity);
        if (blastEffect != null)
        {
            blastEffect.Initialize(DefaultState);
        }

        this.publishEvent(this);//only once..
        StartCoroutine(KillMeNatuarally());
    }

    IEnumerator KillMeNatuarally()
    {
        yield return new WaitForSeconds(0.1f);
        Remove();
    }

    /// <summary>
    /// With no NPC in contact, it hits the main character if touching it and otherwise resumes
    /// walking; NPCs in contact take the hit instead.
    /// </summary>
    protected override void publishEvent(IEnemyCharacter enemy)
    {
        if (this.npcColliders == null || this.npcColliders.Count == 0)
        {
            if (collidingWithMainChar)
                DispatchToMain(this);
            else
            {
                canMove = true;
                animator.Play(walkState, -1);
            }
        }
        else
            DispatchToNPC(this);
    }
}

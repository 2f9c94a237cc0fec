/*
 * Enemy that floats in before walking. Create pins its y to 0 and sets the floating flag, and
 * Update moves it toward a fixed point until x reaches stopAt. The appear animation then plays and
 * movement pauses until that animation's loop completes and switches it to walking. Sound clips go
 * with the float, appear and walk states.
 */
using UnityEngine;

public class FloatingBoss : EnemyCharacter
{
    protected bool floating, appearing;
    [SerializeField]
    protected string floatState;
    [SerializeField]
    protected string AppeareState;

    [SerializeField]
    protected AudioClip floatSound;
    [SerializeField]
    protected AudioClip appearSound;
    protected override void Start()
    {
        base.Start();
        if (animator != null)
        {
            animator.Play(floatState, -1);
            if (floatSound != null)
                SFXManager.Instance.PlaySound(floatSound);
        }
    }

    /// <summary>
    /// Update calls this once x reaches stopAt. Setting appearing makes Update return early until
    /// the appear loop completes.
    /// </summary>
    void OnMoveCompleteHandler()
    {
        animator.Play(AppeareState, -1);

        if (appearSound != null)
            SFXManager.Instance.PlaySound(appearSound);

        floating = false;
        appearing = true;
    }

    public override void Create(int DeadWeaponGiveAwayId = 0, int DeadWeaponGivAwayCount = 0, float moreHealth = 0, string version = "", bool positionOverride = false)
    {
        base.Create(DeadWeaponGiveAwayId, DeadWeaponGivAwayCount, moreHealth, version, true);

        gameObject.transform.position = new Vector3(gameObject.transform.position.x, 0, gameObject.transform.position.z);
        // The inherited depth is set 100 above EnemyManager's sortingOrder at creation, so 1103
        // when sortingOrder is 1003.
        origionalSortingOrderDepth = 100 + EnemyManager.Instance.sortingOrder;

        floating = true;
        appearing = false;
    }


    protected override void AnimationEventHandler(string type, DragonBones.EventObject eventObject)
    {
        base.AnimationEventHandler(type, eventObject);
        switch (type)
        {
            case "start":
                Debug.Log("started: " + eventObject.animationState.name);
                break;

            case "frameEvent":
                Debug.Log("frame event: " + eventObject.animationState.name);
                break;

            // When the appear loop ends it starts walking, and each later walk loop replays the
            // walk sound.
            case "loopComplete":
                if (eventObject.animationState.name == AppeareState)
                {
                    animator.Play(walkState, -1);

                    if (walkSound != null)
                        SFXManager.Instance.PlaySound(walkSound);

                    appearing = false;
                }
                else if (eventObject.animationState.name == walkState)
                    if (walkSound != null)
                        SFXManager.Instance.PlaySound(walkSound);

                break;
        }
    }
    protected override void Update()
    {
        if (!canMove || paused || cardFoundAnim || appearing)
            return;

        //make hime move to the following location only..
        mainCharPos = new Vector2(-5.4f, 0);

        // mainCharPos was just fixed at (-5.4, 0) for this frame. While floating, reaching stopAt
        // ends the float before any movement happens in that frame.
        if (floating)
        {
            if (transform.position.x <= stopAt)
            {
                OnMoveCompleteHandler();
                return;
            }
        }

        if (canFly)
        {
            FlyUpdate();
            return;
        }


        if (freez)//gather pace..
        {
            // Frozen speed is speed divided by half of freezDivider, so a divider of 4 gives half
            // speed.
            float speed = this.speed / (freezDivider / 2);
            transform.position = Vector2.MoveTowards(transform.position, mainCharPos, speed * Time.deltaTime);
        }
        else
            transform.position = Vector2.MoveTowards(transform.position, mainCharPos, speed * Time.deltaTime);
    }

    public override string ToString()
    {
        return "FloatingBoss";
    }
}

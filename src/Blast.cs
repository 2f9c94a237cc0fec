/*
 * Plays a one-shot blast animation for a projectile hit and removes itself once that animation
 * finishes a loop. The spawner calls Initialize first, then SendEnemies with the targets caught in
 * the blast, and each target is passed to the inherited DispatchEvent.
 */
using UnityEngine;
using System.Collections.Generic;
using DragonBones;

public class Blast : Bullet
{
    [SerializeField]
    private UnityArmatureComponent _armatureComponent;

    [SerializeField]
    private DragonBones.Animation animator;

    [SerializeField]
    private string DefaultState = "animtion0";

    public override void Initialize(string nameOfWeapon)
    {
        base.Initialize(nameOfWeapon);

        // The collider is switched off, so the blast takes part in no physics contacts and only
        // shows the hit.
        if (coll != null)
            coll.enabled = false;

        _armatureComponent = GetComponent<UnityArmatureComponent>();

        if (_armatureComponent != null)
        {
            animator = _armatureComponent.armature.animation;
            if (animator != null)
            {
                animator.Play(DefaultState);
            }
            // The end of one loop of DefaultState is the signal to destroy this object; the
            // handler ignores loop ends of any other animation name.
            _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
        }

		if (audioClip != null)
			SFXManager.Instance.PlaySound (audioClip);
    }

    public void SendEnemies(List<GameObject> myChars)
    {
        foreach (var enemy in myChars)
        {
            DispatchEvent(enemy);
        }
    }

    void AnimationEventHandler(string type, EventObject eventObject)
    {
        print(type + ", " + eventObject.animationState.name);
        switch (type)
        {
            case EventObject.LOOP_COMPLETE:
                if (eventObject.animationState.name.Equals(DefaultState))
                {
                    Destroy(gameObject);
                }
                break;
        }
    }

    public override string ToString()
    {
        return "Kamikaze Bee";
    }
}

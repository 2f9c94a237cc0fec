/*
 * A shielded driller car. On removal it plays a smoke effect and its death animation once. When
 * the object is later removed, it spawns a fresh instance of a referenced enemy in its place.
 */
using UnityEngine;
using DragonBones;
using DG.Tweening;


public class DrillerCarShieldedCharacter : DrillerCarCharacter
{
    [SerializeField]
    ArmatureComponentRemoveScript SmokeAnimation;

    [SerializeField]
    EnemyCharacter refrenceEnemy;


    protected override void Remove()
    {
        // The inherited once flag makes repeated Remove calls do nothing.
        if(!once)
        {
            once = true;
            if(SmokeAnimation != null)
            {
            ArmatureComponentRemoveScript smokeAnimation = Instantiate(SmokeAnimation, transform.position, Quaternion.identity);

            if (smokeAnimation != null)
            {
                // The smoke object destroys itself after "Metal_Shatter" completes a loop.
                smokeAnimation.Initialize("Metal_Shatter");
            }

            // This block sits inside the SmokeAnimation check, so without a smoke prefab neither
            // the death sound nor the death animation plays.
            if (animator != null && !string.IsNullOrEmpty(deathState))
			{
                if(deathSound != null)
                {
                    SFXManager.Instance.PlaySound(deathSound);
                }

				animator.Play(deathState, 1);
			}

            }
        }
    }

    protected override void RemoveGameObject()
    {
        // Without a reference enemy this override does nothing, so the object is not destroyed
        // here.
        if(refrenceEnemy != null)
        {
            // The new enemy takes the prefab's name instead of Unity's "(Clone)" suffix, is
            // created with zero arguments and is placed under the same parent.
            EnemyCharacter enemy = Instantiate(refrenceEnemy, transform.position, Quaternion.identity);
            enemy.gameObject.name = refrenceEnemy.name;
            enemy.Create(0, 0, 0, "", true);
            enemy.transform.parent = transform.parent;

            // Tweens on the health bar and this object are killed before destruction.
            DOTween.Kill(healthTransform, false);
		    DOTween.Kill(gameObject, false);
		    Destroy(gameObject);
        }
    }
}

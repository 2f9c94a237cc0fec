/*
 * Deals damage over time to one enemy: Initialize reads a step count and a duration from the
 * weapon's "slow_damage" data, and a coroutine calls HitEnemy once per step at even intervals,
 * then destroys this object. Pause events stop the coroutine and freeze the animation, unpause
 * restarts both, and OnDestroy drops those subscriptions.
 */
using UnityEngine;
using System.Collections;
using DragonBones;
using System.Collections.Generic;

public class FireArms : MonoBehaviour {
    int totalSteps;
    float interval;

    int currentStep;
    IEnemyCharacter enemy;
    Weapon weapon;

    private UnityArmatureComponent _armatureComponent;
    private DragonBones.Animation animator;

    public void Initialize(Weapon weapon, IEnemyCharacter enemy)
    {
        this.weapon = weapon;
        this.enemy = enemy;
        // Default duration in seconds when the data has no "total_time"; totalSteps gets no
        // default here and keeps its field value unless "steps" is present.
        int totalTime = 3;
        Dictionary<string, object> data = weapon.ExtraData;
        if (data != null && data.ContainsKey("slow_damage") && data["slow_damage"] != null)
        {
            Dictionary<string, object> detail = (Dictionary<string, object>)data["slow_damage"];
            if (detail.ContainsKey("steps"))
            {
                totalSteps = System.Convert.ToInt32(detail["steps"]);
            }

            if (detail.ContainsKey("total_time"))
            {
                totalTime = System.Convert.ToInt32(detail["total_time"]);
            }

        }

        _armatureComponent = GetComponent<UnityArmatureComponent>();

        if (_armatureComponent != null)
        {
            animator = _armatureComponent.armature.animation;
        }

        currentStep = 0;

        HudUI.GAME_PAUSED += OnGamePausedHandler;

        PauseUI.GAME_UN_PAUSED += OnGameUnPausedHandler;

        // The float cast keeps the fraction: 3 seconds over 5 steps gives 0.6 s, where integer
        // division would give 0.
        interval = (totalTime / (float)totalSteps);

        // Started by name so the pause handler can stop it with StopCoroutine("DecreaseHealth").
        StartCoroutine("DecreaseHealth");
    }

    void OnGamePausedHandler()
    {
        StopCoroutine("DecreaseHealth");
        if (animator != null)
        {
            animator.timeScale = 0;
        }
    }

    void OnGameUnPausedHandler()
    {
        if (animator != null)
        {
            animator.timeScale = 1;
        }
        // currentStep survives the pause, so the restarted loop runs only the remaining steps,
        // each waiting a full interval again.
        StartCoroutine("DecreaseHealth");
    }

    IEnumerator DecreaseHealth()
    {
        while (currentStep < totalSteps)
        {
            yield return new WaitForSeconds(interval);
            enemy.HitEnemy(weapon);
            currentStep++;
        }
        KillMe();
    }

    void KillMe () {
        Destroy(gameObject);
    }

    public override string ToString()
    {
        return "FireArms";
    }

    void OnDestroy()
    {
        StopAllCoroutines();
        HudUI.GAME_PAUSED -= OnGamePausedHandler;

        PauseUI.GAME_UN_PAUSED -= OnGameUnPausedHandler;

    }

}

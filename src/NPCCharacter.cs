using System;
using System.Collections.Generic;
using DG.Tweening;
using DragonBones;
using UnityEngine;

public delegate void NPCCharacterHitEvent(IEnemyCharacter enemy, INPCCharacter npc);
public delegate void NPCCharacterEvent(INPCCharacter npc);

/// <summary>
/// Helper animal that fights beside the hero (base of Beaver, Pig and Chicken). A spawned copy
/// appears, walks right towards the enemies, stops on the enemies it touches and hits them at the
/// end of each attack swing through the static Hit event. Enemies hurt it through
/// EnemyCharacter.EnemyAttackNPC; when its health runs out it raises Killed, plays its death once
/// and is removed. The templates under NPCManager carry the stats read from the Npc table.
/// </summary>
public class NPCCharacter : MonoBehaviour, INPCCharacter
{
    [SerializeField]
    protected int id, level, buyCost, cost;
    [SerializeField]
    protected double maxHealth, health, damage;
    [SerializeField]
    protected float speed, interval;
    [SerializeField]
    protected string subTitle, description;
    [SerializeField]
    protected bool canMove;

    [SerializeField]
    protected DragonBones.Animation animator;
    [SerializeField]
    protected UnityArmatureComponent _armatureComponent;
    [SerializeField]
    protected Collider2D charCollider;

    [Header("Character Animation States")]
    [SerializeField]
    protected string appear = "Appear";
    [SerializeField]
    protected string walk = "Walk";
    [SerializeField]
    protected string attack = "Attack";
    [SerializeField]
    protected string death = "Death";

    [Header("Sfx Settings")]
    [SerializeField]
    protected AudioClip attackSound;

    /// <summary>
    /// The enemies in contact; each one is hit at the end of every attack swing.
    /// </summary>
    protected List<IEnemyCharacter> enemyColliders;
    protected GameObject closestObject;
    protected bool paused, cardFoundAnim;

    // dead: health ran out and Killed was raised; removed: RemoveObject ran.
    private bool dead, removed;

    /// <summary>
    /// Static: every enemy hears every hit, and only the enemy named first reacts.
    /// </summary>
    public static event NPCCharacterHitEvent Hit;
    public static event NPCCharacterEvent Killed;

    /// <summary>
    /// Binds one Npc row. Called by NPCManager on the templates; copies take the values along.
    /// </summary>
    public virtual void Initialize(int id, string name, int level, int buyCost, int cost, double health, double damage, double speed, double interval, string subTitle, string description)
    {
        this.id = id;
        base.name = name;
        this.level = level;
        this.buyCost = buyCost;
        this.cost = cost;
        this.health = this.maxHealth = health;
        this.damage = damage;
        this.speed = (float)speed;
        this.interval = (float)interval;
        this.subTitle = subTitle;
        this.description = description;
        this.canMove = false;
    }

    /// <summary>
    /// Brings a spawned copy to life: full health, sorting above the enemies, the event handlers,
    /// and the appear state. Its loopComplete starts the walk. NPCManager sets the position first.
    /// </summary>
    public virtual void Create()
    {
        gameObject.SetActive(true);

        health = maxHealth;
        canMove = false;
        paused = cardFoundAnim = false;
        dead = removed = false;
        closestObject = null;
        enemyColliders = new List<IEnemyCharacter>();

        if (charCollider == null)
        {
            charCollider = GetComponent<Collider2D>();
        }
        if (charCollider != null)
        {
            charCollider.enabled = true;
        }

        if (_armatureComponent == null)
        {
            _armatureComponent = GetComponent<UnityArmatureComponent>();
        }
        if (_armatureComponent != null)
        {
            animator = _armatureComponent.armature.animation;
            _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);

            // Helpers draw in their own band, above the enemies' 1000 + n.
            EnemyManager enemyManager = EnemyManager.Instance;
            if (enemyManager != null)
            {
                enemyManager.sortingOrderNPC++;
                _armatureComponent.sortingOrder = enemyManager.sortingOrderNPC;
            }
        }

        AddEvents();

        if (animator != null && !string.IsNullOrEmpty(appear))
        {
            // Played once, so its loopComplete reaches AnimationEventHandler.
            PlayState(appear, 1);
        }
        else
        {
            // With no appear animation there is no loopComplete to wait for.
            canMove = true;
            PlayState(walk);
        }
    }

    private void AddEvents()
    {
        HudUI.GAME_PAUSED += OnGamePausedHandler;
        PauseUI.GAME_UN_PAUSED += OnGameUnPausedHandler;
        CardFoundHandler.GAME_PAUSED += CardFoundHandler_GAME_PAUSED;
        EnemyCharacter.EnemyAttackNPC += OnEnemyAttackNPCHandler;
        EnemyCharacter.Enemykilled += OnEnemyCharacterKilledHandler;
        MainChar.Killed += OnMainCharacterKilledHandler;
        MainChar.RoundOver += OnRoundOverHandler;
    }

    protected virtual void RemoveEvents()
    {
        HudUI.GAME_PAUSED -= OnGamePausedHandler;
        PauseUI.GAME_UN_PAUSED -= OnGameUnPausedHandler;
        CardFoundHandler.GAME_PAUSED -= CardFoundHandler_GAME_PAUSED;
        EnemyCharacter.EnemyAttackNPC -= OnEnemyAttackNPCHandler;
        EnemyCharacter.Enemykilled -= OnEnemyCharacterKilledHandler;
        MainChar.Killed -= OnMainCharacterKilledHandler;
        MainChar.RoundOver -= OnRoundOverHandler;
    }

    /// <summary>
    /// Plays a state; after death only the death state itself may still be played.
    /// </summary>
    protected void PlayState(string state, int playTimes = -1)
    {
        if (animator == null || string.IsNullOrEmpty(state))
        {
            return;
        }
        if (dead && state != death)
        {
            return;
        }
        animator.Play(state, playTimes);
    }

    /// <summary>
    /// Appear starts the walk, the end of an attack swing deals the hit, and the end of the death
    /// removes the object.
    /// </summary>
    protected virtual void AnimationEventHandler(string type, EventObject eventObject)
    {
        switch (type)
        {
            case EventObject.LOOP_COMPLETE:
                {
                    string state = eventObject.animationState.name;
                    if (state == appear)
                    {
                        canMove = true;
                        PlayState(walk);
                    }
                    else if (state == attack)
                    {
                        publishEvent(this);
                    }
                    else if (state == death)
                    {
                        RemoveObject();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// With no enemy left in contact the helper walks on; otherwise it hits them all and swings
    /// again.
    /// </summary>
    protected virtual void publishEvent(INPCCharacter npcChar)
    {
        if (dead)
        {
            return;
        }
        if (enemyColliders == null || enemyColliders.Count == 0)
        {
            canMove = true;
            PlayState(walk);
        }
        else
        {
            DispatchToEnemy(npcChar);
            StopAndAttack();
        }
    }

    /// <summary>
    /// Raises Hit once for each enemy in contact, enemy first. Mirrors EnemyCharacter.DispatchToNPC.
    /// </summary>
    protected void DispatchToEnemy(INPCCharacter npcChar)
    {
        if (enemyColliders == null)
        {
            return;
        }
        // A copy, so handlers may change the list while it is walked.
        List<IEnemyCharacter> targets = new List<IEnemyCharacter>(enemyColliders);
        foreach (IEnemyCharacter enemy in targets)
        {
            if (Hit != null)
            {
                Hit(enemy, npcChar);
            }
        }
    }

    protected virtual void StopAndAttack()
    {
        if (dead)
        {
            return;
        }
        canMove = false;
        if (attackSound != null && SFXManager.Instance != null)
        {
            SFXManager.Instance.PlaySound(attackSound, false);
        }
        // One swing, so its loopComplete reaches publishEvent.
        PlayState(attack, 1);
    }

    /// <summary>
    /// Walks right while free to move and the game runs.
    /// </summary>
    protected virtual void Update()
    {
        if (!canMove || paused || cardFoundAnim || dead)
        {
            return;
        }
        Vector3 position = transform.position;
        transform.position = new Vector3(position.x + speed * Time.deltaTime, position.y, position.z);
    }

    /// <summary>
    /// Default contact: an enemy stops the helper, which starts swinging at it.
    /// </summary>
    protected virtual void OnTriggerEnter2D(Collider2D other)
    {
        if (dead || !other.CompareTag("enemy"))
        {
            return;
        }
        IEnemyCharacter enemy = other.GetComponent<IEnemyCharacter>();
        if (enemy == null)
        {
            return;
        }
        if (enemyColliders == null)
        {
            enemyColliders = new List<IEnemyCharacter>();
        }
        if (!enemyColliders.Contains(enemy))
        {
            enemyColliders.Add(enemy);
        }
        StopAndAttack();
    }

    protected virtual void OnTriggerExit2D(Collider2D other)
    {
        if (enemyColliders == null || !other.CompareTag("enemy"))
        {
            return;
        }
        IEnemyCharacter enemy = other.GetComponent<IEnemyCharacter>();
        if (enemy != null)
        {
            enemyColliders.Remove(enemy);
        }
    }

    /// <summary>
    /// EnemyAttackNPC is static and reaches every helper, so only the helper named in the event
    /// takes the enemy's damage.
    /// </summary>
    private void OnEnemyAttackNPCHandler(IEnemyCharacter enemy, INPCCharacter npc)
    {
        if (dead || enemy == null || !ReferenceEquals(npc, this))
        {
            return;
        }
        health -= enemy.Damage;
        if (health <= 0)
        {
            Die();
        }
    }

    /// <summary>
    /// Raises Killed (enemies drop the helper from their targets), turns the collider off and
    /// plays the death once; its loopComplete removes the object.
    /// </summary>
    protected virtual void Die()
    {
        if (dead)
        {
            return;
        }
        dead = true;
        canMove = false;
        if (enemyColliders != null)
        {
            enemyColliders.Clear();
        }
        if (Killed != null)
        {
            Killed(this);
        }
        if (charCollider != null)
        {
            charCollider.enabled = false;
        }
        if (animator != null && !string.IsNullOrEmpty(death))
        {
            PlayState(death, 1);
        }
        else
        {
            RemoveObject();
        }
    }

    private void OnEnemyCharacterKilledHandler(IEnemyCharacter enemy, Weapon weapon, Vector3 position)
    {
        if (enemyColliders != null && enemy != null)
        {
            enemyColliders.Remove(enemy);
        }
    }

    private void OnGamePausedHandler()
    {
        paused = true;
        if (animator != null)
        {
            animator.timeScale = 0;
        }
    }

    private void OnGameUnPausedHandler()
    {
        paused = false;
        if (animator != null && !cardFoundAnim)
        {
            animator.timeScale = 1;
        }
    }

    private void CardFoundHandler_GAME_PAUSED(bool c_paused)
    {
        cardFoundAnim = c_paused;
        if (animator != null && !paused)
        {
            animator.timeScale = c_paused ? 0 : 1;
        }
    }

    private void OnMainCharacterKilledHandler(MainChar mainChar)
    {
        canMove = false;
        RemoveEvents();
    }

    /// <summary>
    /// At round end, attack and death loops stop dealing hits; the helper waits for
    /// NPCManager.RemoveAllNPC.
    /// </summary>
    private void OnRoundOverHandler(MainChar mainChar)
    {
        canMove = false;
        if (_armatureComponent != null)
        {
            _armatureComponent.RemoveEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
        }
    }

    /// <summary>
    /// Kills the tweens, unsubscribes and destroys the object.
    /// </summary>
    protected void RemoveObject()
    {
        if (removed)
        {
            return;
        }
        removed = true;
        canMove = false;
        RemoveEvents();
        transform.DOKill();
        DOTween.Kill(gameObject);
        Destroy(gameObject);
    }

    protected virtual void OnDestroy()
    {
        RemoveEvents();
    }

    #region INPCCharacter Members
    public int Id
    {
        get
        {
            return this.id;
        }
    }

    public string Name
    {
        get
        {
            return base.name;
        }
    }

    /// <summary>
    /// Stored from zero. Setting it saves it in the Npc table at once.
    /// </summary>
    public int Level
    {
        get
        {
            return this.level;
        }
        set
        {
            this.level = value;
            SqliteDatabase database = new SqliteDatabase(GameData.DATABASE_NAME);
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@level", this.level);
            parameters.Add("@id", this.id);
            database.ExecuteNonQuery("UPDATE Npc SET level = @level where id = @id", parameters);
        }
    }

    /// <summary>
    /// Coins to unlock, and to upgrade once unlocked.
    /// </summary>
    public int BuyCost
    {
        get
        {
            return this.buyCost;
        }
    }

    /// <summary>
    /// Elixir a card needs to summon this helper.
    /// </summary>
    public int Cost
    {
        get
        {
            return this.cost;
        }
    }

    public double Damage
    {
        get
        {
            return this.damage;
        }
    }

    public string SubTitle
    {
        get
        {
            return this.subTitle;
        }
    }

    public string Description
    {
        get
        {
            return this.description;
        }
    }
    #endregion
}

/*
 * Drives one enemy in a side-scrolling lane fight, from spawn and walking or flying toward the
 * player's side, through attacking and taking damage, to its death animation and removal. Each
 * instance subscribes to shared static events from bullets, NPCs, the main character, pause UI and
 * a freeze effect in Create, and filters them by comparing the passed object with itself. A hit
 * lowers health and grows a health bar, then a delayed ChangeHealth decides between survival and
 * Remove, which raises Enemykilled and plays the death animation. DragonBones loopComplete events
 * close the loop: finishing an attack dispatches damage and repeats or resumes walking, and
 * finishing the death animation destroys the object. Initialize must run before Create, which must
 * run before movement begins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DragonBones;
using UnityEngine;

/// <summary>
/// Signature for static events that concern only the enemy itself, such as a spawn, a
/// main-character attack or the tutorial pause.
/// </summary>
public delegate void EnemyCharacterEvent(IEnemyCharacter enemy);
/// <summary>
/// Signature for an attack aimed at a specific NPC touching this enemy.
/// </summary>
public delegate void EnemyCharacterEventNPC(IEnemyCharacter enemy, INPCCharacter npc);
/// <summary>
/// Carries the weapon of the killing blow, or null when an NPC dealt it, plus the world position at
/// death.
/// </summary>
public delegate void EnemyKilledEvent(IEnemyCharacter enemy, Weapon weapon, Vector3 position);

[RequireComponent(typeof(Collider2D))]
public class EnemyCharacter : MonoBehaviour, IEnemyCharacter
{
    [SerializeField]
    protected int id, coins, elixierPoints;
    [SerializeField]
    protected double maxHealth, health, damage;
    [SerializeField]
    protected float percent;
    [SerializeField]
    protected string extra;
    [SerializeField]
    protected string version;
    [SerializeField]
    protected bool canFly, isShooting, canShoot;
    /// <summary>
    /// currentHealthScale is the health bar's X scale and grows from 0 with damage taken, capped at
    /// 1.
    /// </summary>
    [SerializeField]
    protected float speed, interval, currentHealthScale, stopAt;
    [SerializeField]
    protected bool canMove;

    [SerializeField]
    protected DragonBones.Animation animator;
    [SerializeField]
    protected Collider2D charCollider;
    [SerializeField]
    protected MeshRenderer[] fileters;
    [SerializeField]
    protected bool isVisibleOnCamera;
    [SerializeField]
    protected string _deadWeaponGiveAwayName;
    [SerializeField]
    protected int _deadWeaponGiveAwayCount;
    [SerializeField]
    protected WeaponsUI weaponUi;


    protected Weapon _lastHitWeapon;
    protected bool once;
    protected bool critical;

    public int signature;

    [SerializeField]
    protected UnityEngine.Transform healthBar, healthTransform;
    [SerializeField]
    protected UnityArmatureComponent _armatureComponent;
    [Header("Character Animation States")]
    [SerializeField]
    protected string deathState;
    [SerializeField]
    protected string walkState;
    [SerializeField]
    protected string attackState;
    [SerializeField]
    protected string origionalSortingLayerName;
    protected int origionalSortingOrderDepth;
    /// <summary>
    /// Set to 10 while frozen and 1 otherwise; it divides the animation time scale and walking
    /// speed.
    /// </summary>
    protected int freezDivider;
    /// <summary>
    /// paused and cardFoundAnim are independent pause sources, and either one halts Update.
    /// </summary>
    protected bool freez, paused, cardFoundAnim;

    [Header("Common Settings")]
    [SerializeField]
    protected List<INPCCharacter> npcColliders;
    [SerializeField]
    protected bool collidingWithMainChar;

    [Header("Sfx Settings")]
    [SerializeField]
    protected AudioClip bornSound;
    [SerializeField]
    protected AudioClip deathSound;
    [SerializeField]
    protected AudioClip attackSound;
    [SerializeField]
    protected AudioClip walkSound;
    private Tutorial tutorial;

    /// <summary>
    /// Walking target; Update overwrites it each frame with a fixed point before moving.
    /// </summary>
    protected Vector2 mainCharPos = new Vector2(-5.4f,0.1F);

    public static event EnemyCharacterEvent EnemyAttack;
    public static event EnemyCharacterEventNPC EnemyAttackNPC;
    public static event EnemyCharacterEvent EnemyBorn;
    public static event EnemyKilledEvent Enemykilled;
    public static event EnemyCharacterEvent EnemyTutorial;

    /// <summary>
    /// Builds default animation names from version and the object name when none are set, for
    /// example "Goblin_Walk" with an empty version. Without an armature the enemy cannot animate
    /// and is destroyed at once.
    /// </summary>
    protected virtual void Start()
    {
        if (string.IsNullOrEmpty(walkState))
        {
            walkState = version + base.name + "_Walk";
        }
        if (string.IsNullOrEmpty(attackState))
        {
            attackState = version + base.name + "_Attack";
        }
        if (string.IsNullOrEmpty(deathState))
        {
            deathState = version + base.name + "_Death";
        }
        if (_armatureComponent != null)
        {
            animator = _armatureComponent.armature.animation;

            // The loopComplete listener is what turns finished attack and death animations into
            // game actions in AnimationEventHandler.
            _armatureComponent.AddEventListener("loopComplete", AnimationEventHandler);

            if (animator != null)
            {
                animator.Play(walkState);
            }
        }
        else
        {
            print("removing " + Name + " from game, because there is no armature component on it.");
            GameObject.Destroy(gameObject);
        }
        // The renderers collected here are the ones tinted red on hits and reset to white in
        // ChangeHealth.
        fileters = transform.GetComponentsInChildren<MeshRenderer>();
    }

    /// <summary>
    /// Resets all per-spawn state so a reused object starts fresh; canMove stays false until Create
    /// enables it. Health and maxHealth start equal and Create later adds bonus health to both.
    /// </summary>
    public virtual void Initialize(int id, string name, double health, bool canFly, double speed, double interval, double damage, double stopAt, bool canShoot, int coins, int elixierPoints)
    {
        this.id = id;
        base.name = name;
        this.health = maxHealth = health;
       
        this.isShooting = false;
        this.canFly = canFly;
        this.speed = (float)speed;
        this.interval = (float)interval;
        this.damage = damage;
        this.stopAt = Convert.ToSingle(stopAt);
        this.canShoot = canShoot;
        this.coins = coins;
        this.elixierPoints = elixierPoints;
        this.canMove = false;
        this._lastHitWeapon = null;
        if (_armatureComponent == null)
        {
            _armatureComponent = GetComponent<UnityArmatureComponent>();
        }
        charCollider = GetComponent<Collider2D>();
        this.isVisibleOnCamera = false;
        this.once = false;
        this.origionalSortingOrderDepth = 0;
        this.freezDivider = 1;
        this.freez = false;
        paused = cardFoundAnim = false;
        this.collidingWithMainChar = false;
        tutorial = null;
    }

    /// <summary>
    /// Runs at the end of each animation loop: an attack loop hands over to publishEvent to deal
    /// damage and choose the next action, and a death loop destroys the object.
    /// </summary>
    protected virtual void AnimationEventHandler(string type, EventObject eventObject)
    {
        switch (type)
        {
            case "loopComplete":
                {
                    if (eventObject.animationState.name == attackState)
                    {
                        publishEvent(this);
                    }
                    else if (eventObject.animationState.name == deathState)
                    {
                        RemoveGameObject();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Routes a direct hit through the same path as a bullet hit, including the immortality check.
    /// </summary>
    public void HitEnemy(Weapon weapon)
    {
        OnArrowHitHandler(this.gameObject,weapon);
    }

    /// <summary>
    /// Applies NPC damage only when the event names this enemy and it has been on screen. Example:
    /// NPC damage 25 against maxHealth 100 adds 0.25 to the bar scale.
    /// </summary>
    protected virtual void OnNPCHitHandler(IEnemyCharacter enemyCharacter, INPCCharacter npcCharacter)
    {
        if (enemyCharacter != null && enemyCharacter.Equals(this))
        {
            if (!isImmortal)
            {
                GameObject tap = TapObjectPool.Instance.GetPooledObject();
                tap.SetActive(true);

                tap.transform.position = this.transform.position;

                this.percent = (float)npcCharacter.Damage / (float)this.maxHealth;
                this.health -= npcCharacter.Damage;

                this.currentHealthScale += percent;

                if (this.currentHealthScale >= 1)
                {
                    currentHealthScale = 1;
                }
                healthTransform.gameObject.SetActive(true);
                this.healthBar.DOScaleX(currentHealthScale, 0.25f);
                // Clearing the weapon makes a kill by an NPC report a null weapon in Enemykilled.
                this._lastHitWeapon = null;

                // Deferring the health check by 0.1 seconds lets the red tint show before it is
                // cleared or the enemy dies.
                Invoke("ChangeHealth", 0.1f);

                foreach (MeshRenderer filter in fileters)
                {
                    filter.material.DOColor(Color.red, 0.1f);
                }
            }
        }
    }


    /// <summary>
    /// Bullets broadcast to every enemy, so the GameObject comparison selects the one actually hit.
    /// Example: damage 20 against maxHealth 80 gives percent 0.25, so a bar at 0.5 tweens to 0.75;
    /// further hits clamp it at 1.
    /// </summary>
    protected virtual void OnArrowHitHandler(GameObject otherCharacter, Weapon weapon)
    {
        if (otherCharacter.Equals(this.gameObject))
        {
            if (!isImmortal)
            {
                // No tap effect is spawned for the weapon named "Moltov".
                if (!weapon.Name.Equals("Moltov"))
                {
                    GameObject tap = TapObjectPool.Instance.GetPooledObject();
                    tap.SetActive(true);

                    tap.transform.position = this.transform.position;
                }

                percent = (float)weapon.Damage / (float)maxHealth;
                this.health -= weapon.Damage;

                this.currentHealthScale += percent;

                if (this.currentHealthScale >= 1)
                {
                    currentHealthScale = 1;
                }
                healthTransform.gameObject.SetActive(true);
                this.healthBar.DOScaleX(currentHealthScale, 0.25f);
                this._lastHitWeapon = weapon;
                Invoke("ChangeHealth", 0.1f);

                foreach (MeshRenderer filter in fileters)
                {
                    filter.material.DOColor(Color.red, 0.1f);
                }
            }
        }
    }

    /// <summary>
    /// Called through Invoke after a hit; at zero or below the tint is cleared instantly before
    /// Remove, otherwise it fades back over 0.1 seconds.
    /// </summary>
    protected virtual void ChangeHealth()
    {
        if (health <= 0)
        {
            foreach (MeshRenderer filter in fileters)
            {
                filter.material.DOColor(Color.white, 0f);
            }
            Remove();
        }
        else
        {
            foreach (MeshRenderer filter in fileters)
            {
                filter.material.DOColor(Color.white, 0.1f);
            }
        }
    }
    

    /// <summary>
    /// The once flag keeps several hits landing within the Invoke delay from raising Enemykilled or
    /// starting the death sequence twice. The collider is disabled so the dying enemy stops taking
    /// part in triggers.
    /// </summary>
    protected virtual void Remove()
    {
        if (!once)
        {
            if (tutorial != null)
            {
                // Killing a tutorial enemy finishes tutorial step 1.
                TutorialHandler.Instance.Complete(1);
            }

            transform.Find("Base").gameObject.SetActive(false);
            charCollider.enabled = false; 
           
            if (Enemykilled != null)
            {
                Enemykilled(this, _lastHitWeapon, transform.position);
            }
            transform.Find("Base").gameObject.SetActive(false);
            once = true;
            this.canMove = false;
           
            // Without an animator or death state there is nothing to wait for, so the object is
            // removed at once instead of after the death loop.
            if (animator != null && !string.IsNullOrEmpty(deathState))
            {
                if (deathSound != null)
                {
                    SFXManager.Instance.PlaySound(deathSound, false);
                }
                animator.Play(deathState,1);
            }
            else
            {
                RemoveGameObject();
            }
        }
    }

    /// <summary>
    /// Kills all tweens on the bar, its parent, the materials and the object before destroying it,
    /// so no tween keeps animating a destroyed target.
    /// </summary>
    protected virtual void RemoveGameObject()
    {
        healthTransform.DOKill();
        healthBar.DOKill();
        foreach (MeshRenderer filter in fileters)
        {
            DOTween.Kill(filter.material);
        }
        DOTween.Kill(gameObject);

        GameObject.Destroy(this.gameObject);
    }

    /// <summary>
    /// Lets a tutorial enemy walk for 3 seconds, then freezes it and shows the tutorial prompt half
    /// a unit to its right. After one more second the collider, disabled in Create, is re-enabled
    /// and tripled in size, which requires it to be a BoxCollider2D or the cast throws.
    /// </summary>
    IEnumerator TutorialTime()
    {
        yield return new WaitForSeconds(3);
        canMove = false;
        if (EnemyTutorial != null)
        {
            EnemyTutorial(this);
        }
        if (animator != null)
        {
            animator.Stop();
        }

        Vector3 pos = new Vector3(transform.position.x + .5f, transform.position.y , transform.position.z);
        TutorialHandler.Instance.DisplayUI(1, pos);

        yield return new WaitForSeconds(1);
        charCollider.enabled = true;
        ((BoxCollider2D)charCollider).size *= 3f;
    }

    /// <summary>
    /// Spawns the enemy: prefixes animation names with version, prepares a weapon reward, picks a
    /// lane unless positionOverride is set, adds moreHealth, sets draw order and subscribes to all
    /// shared events. Example: Initialize with 100 health and moreHealth 50 gives health and
    /// maxHealth of 150.
    /// </summary>
    public virtual void Create(int DeadWeaponGiveAwayId = 0, int DeadWeaponGivAwayCount = 0, float moreHealth = 0, string version = "",bool positionOverride = false)
    {
        if (EnemyBorn != null)
        {
            EnemyBorn(this);
        }
            
        walkState = version + walkState;
        attackState = version + attackState;
        deathState = version + deathState;

        _deadWeaponGiveAwayCount = DeadWeaponGivAwayCount;
        // The reward weapon name and WeaponsUI are looked up only when a positive give-away count
        // is requested.
        if (DeadWeaponGivAwayCount > 0)
        {
            _deadWeaponGiveAwayName = WeaponsManager.Instance.GetGiveAwayWeaponName(DeadWeaponGiveAwayId);
            weaponUi = (WeaponsUI)FindObjectOfType(typeof(WeaponsUI));
        }
        this.version = version;
        gameObject.SetActive(true);

        tutorial = TutorialHandler.Instance.GetUnfinishedTutorialById(1);

        // During the unfinished first tutorial the enemy cannot be hit until TutorialTime
        // re-enables its collider.
        if (tutorial != null)
        {
            this.charCollider.enabled = false;
            StartCoroutine("TutorialTime");
        }

        if (!positionOverride)
        {
            transform.position = EnemyManager.Instance.GetRandomPosition(canFly);
        }

        health = maxHealth = maxHealth + moreHealth;
        this.canMove = true;

        this.origionalSortingLayerName = _armatureComponent.sortingLayerName;

        // Lanes further down the list draw later: a spawn at Pos[1] gets 5000 plus the manager's
        // sortingOrder and Pos[2] gets 10000 plus it, so lower lanes overlap upper ones. A Y
        // matching no lane keeps depth 0.
        if (this.transform.position.y == EnemyManager.Instance.Pos[0])
        {
            this.origionalSortingOrderDepth = EnemyManager.Instance.sortingOrder;
        }
        else if (this.transform.position.y == EnemyManager.Instance.Pos[1])
        {
            this.origionalSortingOrderDepth = 5000 + EnemyManager.Instance.sortingOrder;
        }

        if (this.transform.position.y == EnemyManager.Instance.Pos[2])
        {
            this.origionalSortingOrderDepth = 10000 + EnemyManager.Instance.sortingOrder;
        }

        this.ChangeSortingDepth(this.origionalSortingLayerName);

        // The health bar starts empty and hidden; the first hit shows it.
        currentHealthScale = 0f;
        healthTransform = this.transform.Find("Base");
        healthBar = healthTransform.Find("Scaler");
        this.healthBar.DOScaleX(currentHealthScale, 0);
        healthTransform.gameObject.SetActive(false);

        // Each subscription here is undone in RemoveEvents, which OnDestroy calls, so destroyed
        // enemies do not keep receiving static events.
        MainChar.Killed += OnMainCharacterKilledHandler;
        Bullet.Hit += this.OnArrowHitHandler;
        NPCCharacter.Hit += OnNPCHitHandler;
        Penguin.PenguinFreezed += this.OnPenguineFreez;

        HudUI.GAME_PAUSED += this.OnGamePausedHandler;
        CardFoundHandler.GAME_PAUSED += CardFoundHandler_GAME_PAUSED;
        PauseUI.GAME_UN_PAUSED += OnGameUnPausedHandler;
        NPCCharacter.Killed += OnNpcCharacterKilled;
        MainChar.RoundOver += OnRoundOverHandler;

        if (bornSound != null)
        {
            SFXManager.Instance.PlaySound(bornSound, false);
        }
    }

    /// <summary>
    /// Card-found pauses and resumes the animation through its own flag, separate from the HUD
    /// pause.
    /// </summary>
    private void CardFoundHandler_GAME_PAUSED(bool c_paused)
    {
        cardFoundAnim = c_paused;
        if (animator != null)
            animator.timeScale = (c_paused) ? 0 : 1;
    }
    private void OnGamePausedHandler()
    {
        this.paused = true;
        if (animator != null)
            animator.timeScale = 0;
    }
    private void OnGameUnPausedHandler()
    {
        this.paused = false;
        if (animator != null)
        animator.timeScale = 1;
    }

    /// <summary>
    /// Moves the object to layer 0 for 0.2 seconds and then to layer 8; restarting the coroutine
    /// makes repeated calls extend the window instead of stacking.
    /// </summary>
    public void EnableForHit()
    {
        gameObject.layer = 0;

        StopCoroutine("DisableHit");
        StartCoroutine("DisableHit");
    }
    private IEnumerator DisableHit()
    {
        yield return new WaitForSeconds(0.2f);
        this.gameObject.layer = 8;
    }

    /// <summary>
    /// The armature and the Base sprite share one order and the UI sprite under Base/Scaler is one
    /// higher, so the bar graphic always draws above its background.
    /// </summary>
    private void ChangeSortingDepth(string sortingLayerName)
    {
        _armatureComponent.sortingOrder = origionalSortingOrderDepth;

        _armatureComponent.sortingLayerName = sortingLayerName;
        this.transform.Find("Base").GetComponent<SpriteRenderer>().sortingLayerName = sortingLayerName;
        this.transform.Find("Base").GetComponent<SpriteRenderer>().sortingOrder = this.origionalSortingOrderDepth;
        this.transform.Find("Base/Scaler/UI").GetComponent<SpriteRenderer>().sortingLayerName = sortingLayerName ;
        this.transform.Find("Base/Scaler/UI").GetComponent<SpriteRenderer>().sortingOrder = this.origionalSortingOrderDepth+1;
    }

    /// <summary>
    /// Moves the whole enemy to the "Effects" layer while show is true and back to the layer saved
    /// at spawn otherwise.
    /// </summary>
    public void ShowEffect(bool show = false)
    {
        var tempSortingLayerName = this.origionalSortingLayerName;

        if (show)
        {
            tempSortingLayerName = "Effects";
        }
        this.ChangeSortingDepth(tempSortingLayerName);
    }

    /// <summary>
    /// While frozen the animation runs at a tenth of normal speed, 1/10 = 0.1, and walking slows as
    /// Update shows.
    /// </summary>
    protected virtual void OnPenguineFreez(bool freez)
    {
        this.freez = freez;
        if (animator != null)
        {
            this.freezDivider = 10;
            this.freezDivider = (freez) ? 10 : 1;
            this.animator.timeScale = (freez) ? (1.0f / freezDivider) : 1f;
        }
    }

    /// <summary>
    /// After the main character dies the enemy stops and detaches from all events, leaving its
    /// current animation running.
    /// </summary>
    protected virtual void OnMainCharacterKilledHandler(MainChar mainChar)
    {
        this.canMove = false;
        RemoveEvents();
    }

    /// <summary>
    /// Nothing moves while halted, paused or during the card animation. Flying enemies use
    /// FlyUpdate; walkers move straight toward the target at speed units per second. When frozen,
    /// freezDivider / 2 is integer division, 10 / 2 = 5, so a speed of 2 becomes 0.4.
    /// </summary>
    protected virtual void Update()
    {      
        if (!canMove ||this.paused || cardFoundAnim)
        {
            return;
        }

        mainCharPos = new Vector2(-5.4f, -1f);

        if (canFly)
        {
            this.FlyUpdate();            
        }
        else if (this.freez)
        {
            float speed = this.speed / (this.freezDivider / 2);
            transform.position = Vector2.MoveTowards(transform.position, mainCharPos, speed * Time.deltaTime);
        }
        else
        {
            transform.position = Vector2.MoveTowards(transform.position, mainCharPos, speed * Time.deltaTime);
        }
    }

    /// <summary>
    /// Becoming visible ends the immortality that blocks hits on enemies still off screen.
    /// </summary>
    protected virtual void OnBecameVisible()
    {
        isVisibleOnCamera = true;
    }

    /// <summary>
    /// Flyers move left at speed units per second and bob vertically at up to 1.5 units per second,
    /// following a sine of level time; they ignore the freeze effect and the walking target.
    /// </summary>
    protected virtual void FlyUpdate()
    {
        if (this.paused)
        {
            return;
        }

        float vertSpeed = Mathf.Sin(Time.timeSinceLevelLoad);
        transform.position = new Vector3(transform.position.x - speed * Time.deltaTime, transform.position.y + vertSpeed * 1.5f * Time.deltaTime, transform.position.z);
    }

    /// <summary>
    /// Touching the player or an NPC stops movement and starts an attack; NPC contacts are recorded
    /// so publishEvent can target them.
    /// </summary>
    protected virtual void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player") || other.CompareTag("NPC"))
        {
            if (other.CompareTag("NPC"))
            {
                if (this.npcColliders == null)
                {
                    npcColliders = new List<INPCCharacter>();
                }
                this.npcColliders.Add(other.GetComponent<INPCCharacter>());
            }
            else if (other.tag.Equals("Player"))
            {
                collidingWithMainChar = true;
            }
            this.StopAndAttack();
            
        }
    }

    protected virtual void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("NPC"))
        {
            INPCCharacter npcChar = other.GetComponent<INPCCharacter>();
            if (this.npcColliders != null && this.npcColliders.Contains(npcChar))
            {
                this.npcColliders.Remove(npcChar);
            }
        }
    }

    /// <summary>
    /// A dead NPC is dropped from the list so later attacks do not target it.
    /// </summary>
    private void OnNpcCharacterKilled(INPCCharacter npcChar)
    {
        if (this.npcColliders != null && this.npcColliders.Contains(npcChar))
        {
            this.npcColliders.Remove(npcChar);
        }
    }

    protected virtual void StopAndAttack()
    {
        canMove = false;
        this.Attack();
    }

    /// <summary>
    /// Returns the 2D vector from fromPos to toPos scaled by power, dropping Z; from (1,2,0) to
    /// (4,6,0) with power 2 gives (6,8).
    /// </summary>
    protected Vector2 GetForceFrom(Vector3 fromPos, Vector3 toPos, float power = 1f)
    {
        return (new Vector2(toPos.x, toPos.y) - new Vector2(fromPos.x, fromPos.y)) * power;
    }

    /// <summary>
    /// Plays the attack once; its loopComplete event leads to publishEvent.
    /// </summary>
    protected virtual void Attack()
    {
        if (animator != null)
        {
            if (attackSound != null)
            {
                SFXManager.Instance.PlaySound(attackSound, false);
            }
            animator.Play(attackState, 1);
            
        }
    }

    /// <summary>
    /// Runs after each attack loop. NPCs in contact take priority; otherwise a main-character
    /// contact is hit; with neither the enemy resumes walking. Attacking again replays the
    /// animation, so attacks repeat each loop while contact lasts.
    /// </summary>
    protected virtual void publishEvent(IEnemyCharacter enemy)
    {
        if (npcColliders == null || npcColliders.Count == 0)
        {
            if (collidingWithMainChar)
            {
                DispatchToMain(enemy);
                StopAndAttack();
            }
            else
            {
                canMove = true;
                animator.Play(walkState);
                if (this.walkSound != null)
                {
                    SFXManager.Instance.PlaySound(walkSound, false);
                }
            }
        }
        else
        {
            DispatchToNPC(enemy);
            StopAndAttack();
        }
    }

    protected void DispatchToMain(IEnemyCharacter enemy)
    {
        if (EnemyAttack != null)
        {
            EnemyAttack(enemy);
        }
    }

    /// <summary>
    /// Raises EnemyAttackNPC once per recorded NPC, so one attack hits every NPC in contact.
    /// </summary>
    protected void DispatchToNPC(IEnemyCharacter enemy)
    {
        if (this.npcColliders != null)
        {
            for (int i = 0; i < this.npcColliders.Count; i++)
            {
                if (EnemyAttackNPC != null)
                {
                    EnemyAttackNPC(enemy, this.npcColliders[i]);
                }
            }
        }
    }

    protected virtual void OnDestroy()
    {
        this.RemoveEvents();
    }

    protected virtual void RemoveEvents()
    {
        MainChar.Killed -= this.OnMainCharacterKilledHandler;
        Bullet.Hit -= this.OnArrowHitHandler;
        NPCCharacter.Hit -= this.OnNPCHitHandler;
        Penguin.PenguinFreezed -= this.OnPenguineFreez;
        HudUI.GAME_PAUSED -= this.OnGamePausedHandler;
        CardFoundHandler.GAME_PAUSED -= this.CardFoundHandler_GAME_PAUSED;
        PauseUI.GAME_UN_PAUSED -= this.OnGameUnPausedHandler;
        NPCCharacter.Killed -= this.OnNpcCharacterKilled;

        MainChar.RoundOver -= this.OnRoundOverHandler;
    }

    /// <summary>
    /// Removing the loopComplete listener at round end stops finished attack and death animations
    /// from dealing damage or destroying the object.
    /// </summary>
    private void OnRoundOverHandler(MainChar mainChars)
    {
        if (_armatureComponent.HasEventListener("loopComplete"))
        {
            _armatureComponent.RemoveEventListener("loopComplete", AnimationEventHandler);
        }
    }

    #region IEnemyCharacter Members
    public Collider2D CharCollider
    {
        get
        {
            return this.charCollider;
        }
    }
    public int Id
    {
        get
        {
            return this.id;
        }
    }

    public float StopAt
    {
        get
        {
            return this.stopAt;
        }
    }

    public string Name
    {
        get
        {
            return base.name;
        }
    }

    public double Health
    {
        get
        {
            return this.health;
        }
    }

    public bool CanFly
    {
        get
        {
            return this.canFly;
        }
    }

    public float Speed
    {
        get
        {
            return this.speed;
        }
    }

    public float Interval
    {
        get
        {
            return this.interval;
        }
    }

    public double Damage
    {
        get
        {
            return this.damage;
        }
    }

    /// <summary>
    /// True until the enemy has been seen by a camera; both hit handlers skip damage while it
    /// holds.
    /// </summary>
    public bool isImmortal
    {
        get
        {
            return !isVisibleOnCamera;
        }
    }

    public int Signature
    {
        get
        {
            return this.signature;
        }
    }

    public string Version
    {
        get
        {
            return this.version;
        }
    }
    public bool IsShooting
    {
        get
        {
            return this.isShooting;
        }
    }

    public int Coins
    {
        get
        {
            return this.coins;
        }
    }

    public int ElixierPoints
    {
        get
        {
            return this.elixierPoints;
        }
    }

    public string Extra
    {
        get { return extra; }
    }
    #endregion
}

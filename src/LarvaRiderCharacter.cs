/*
 * Defines an enemy that rides in a shell and sheds it once damaged. Non-V2 variants walk and
 * ride-attack while health is at or above 75 percent. Once below that, the next walk loop or ride
 * attack switches to a jump with a blast effect, followed by a naked run or an attack. V2 variants
 * skip the shell and start running naked. ChangeHealth keeps currentPercent up to date, and both
 * the animation handler and Attack read it.
 */
using UnityEngine;
using System;
using DragonBones;
using BitStrap;

public class LarvaRiderCharacter : EnemyCharacter {

    [SerializeField] private ArmatureComponentRemoveScript BlastAnimation;
    [SerializeField] protected string blastState;

    // ! animator states
    [SerializeField] protected string nakedRunState = "Run";
    [SerializeField] protected string jumpState = "Jump";
    [SerializeField] protected string sittingAttack = "Ride_Attack";


    [Range(1, 99)]
    [SerializeField] private const int removeShellPercent = 75;
    [SerializeField] private int currentPercent;
    [SerializeField] private double origionalHealth;
    [SerializeField] private string currentState;

    [SerializeField] protected bool makeSpeedDouble;

    protected override void Start() {
        // Empty state names are built from the version and object name. For example, version "V1_"
        // and name "Larva" give "V1_Larva_Walk".
        if (!string.IsNullOrEmpty(version) && version != "V2_") {
            if (string.IsNullOrEmpty(this.walkState)) {
                this.walkState = version + this.name + "_Walk";
            }
            if (string.IsNullOrEmpty(this.attackState)) {
                this.attackState = version + this.name + "_Attack";
            }
            if (string.IsNullOrEmpty(this.deathState)) {
                this.deathState = version + this.name + "_Death";
            }
        }
        if (_armatureComponent != null) {
            this.animator = _armatureComponent.armature.animation;
            _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
            if (animator != null) {
                this.animator.Play(this.walkState);
            }
        }
        else {
            // Without an armature, the enemy removes itself from the scene.
            print("removing " + this.Name + " from game, because there is no armature component on it.");
            Destroy(this.gameObject);
        }
        this.fileters = transform.GetComponentsInChildren<MeshRenderer>();
    }

    public override void Initialize (int id, string name, double health, bool canFly, double speed, double interval, double damage, double stopAt, bool canShoot, int coins, int elixierPoints) {
        base.Initialize(id, name, health, canFly, speed, interval, damage, stopAt, canShoot, coins, elixierPoints);
        this.origionalHealth = health;
        // Because origionalHealth equals health, the cast of 1 gives 1, and 1 times 100 starts
        // currentPercent at 100.
        this.currentPercent = (int)(this.origionalHealth / health) * 100;
        this.currentState = string.Empty;
        
    }

    public override void Create(int DeadWeaponGiveAwayId = 0, int DeadWeaponGivAwayCount = 0, float moreHealth = 0, string version = "", bool positionOverride = false) {
        base.Create(DeadWeaponGiveAwayId, DeadWeaponGivAwayCount, moreHealth, version, positionOverride);
        if (version == "V2_") {
            // The prefixes are stripped, but walkState is then replaced by the run state anyway,
            // so walk loops are treated as runs.
            this.walkState = this.walkState.Replace(version, string.Empty);
            this.attackState = this.attackState.Replace(version, string.Empty);
            this.deathState = this.deathState.Replace(version, string.Empty);
            this.walkState = nakedRunState;
            this.currentState = nakedRunState;
            canMove = true;
            if (makeSpeedDouble) {
                // Despite its name, the flag multiplies speed by 3.
                this.speed *= 3;
            }
            this.currentState = this.nakedRunState;
            if (this.walkSound != null) SFXManager.Instance.PlaySound(this.walkSound);
        } 
    }

    protected override void AnimationEventHandler(string type, EventObject eventObject) {
        switch (type) {
            case DragonBones.EventObject.LOOP_COMPLETE:
                if (eventObject.animationState.name == this.attackState || eventObject.animationState.name == this.sittingAttack) {
                    this.publishEvent(this);
                }
                else if (eventObject.animationState.name == this.deathState) {
                    this.RemoveGameObject();
                }
                else if (eventObject.animationState.name == this.walkState) {
                    if (version != "V2_") {
                        // For example, 80 of 100 health (80 percent) keeps walking, while 70 of
                        // 100 triggers the jump.
                        if ((currentPercent >= removeShellPercent)) {
                            currentState = this.walkState;
                            // Playing once per call lets each loop end re-check the health
                            // percentage.
                            _armatureComponent.armature.animation.Play(walkState, 1);
                        }
                        else {
                            this.canMove = false;
                            currentState = jumpState;
                            this._armatureComponent.armature.animation.Play(jumpState, 1);
                            if (BlastAnimation != null) {
                                ArmatureComponentRemoveScript blast = Instantiate(BlastAnimation, transform.position, Quaternion.identity);
                                if (blast != null) {
                                    blast.Initialize(this.blastState);
                                }
                            }
                        }
                    }
                }
                else if (eventObject.animationState.name == jumpState) {
                    // After the jump, the larva attacks if it is touching the main character;
                    // otherwise a non-V2 larva runs.
                    if (this.collidingWithMainChar) {
                        currentState = this.attackState;
                        _armatureComponent.armature.animation.Play(this.attackState);
                        if (this.attackSound != null) SFXManager.Instance.PlaySound(this.attackSound);
                    }
                    else {
                        if (version != "V2_") {
                            this.canMove = true;
                            if (makeSpeedDouble) {
                                // Speed is multiplied again every time a jump completes without
                                // contact.
                                this.speed *= 3;
                            }
                            currentState = this.nakedRunState;
                            _armatureComponent.armature.animation.Play(this.nakedRunState);
                            if (this.walkSound != null) SFXManager.Instance.PlaySound(this.walkSound);
                        }
                    }
                }
                else if (eventObject.animationState.name == nakedRunState) {
                    // The walk sound is replayed at the end of each run loop.
                    if (this.walkSound != null) SFXManager.Instance.PlaySound(this.walkSound);
                }
                break;
           
            default:
                break;
        } 
    }

    protected override void Attack() {
        if (version == "V2_") {
            currentState = this.attackState;
            _armatureComponent.armature.animation.Play(this.attackState);
            if (this.attackSound != null) SFXManager.Instance.PlaySound(this.attackSound);
        }
        else {
            // With the shell on, it uses the ride attack. Once below the threshold, a larva that
            // was ride-attacking jumps to shed the shell first; otherwise it uses the normal
            // attack.
            if (currentPercent >= removeShellPercent) {
                currentState = sittingAttack;
                _armatureComponent.armature.animation.Play(this.sittingAttack);
                if (this.attackSound != null) SFXManager.Instance.PlaySound(this.attackSound);
            }
            else {
                if (currentState == sittingAttack) {
                    canMove = false;
                    currentState = this.jumpState;
                    this._armatureComponent.armature.animation.Play(this.jumpState, 1);
                    if (BlastAnimation != null) {
                        ArmatureComponentRemoveScript blast = Instantiate(BlastAnimation, transform.position, Quaternion.identity);
                        if (blast != null) {
                            blast.Initialize(this.blastState);
                        }
                    }
                }
                else {
                    currentState = this.attackState;
                    _armatureComponent.armature.animation.Play(this.attackState);
                    if (this.attackSound != null) SFXManager.Instance.PlaySound(this.attackSound);
                }
            }
        }
    }

    protected override void ChangeHealth() {
        // Float division is used, so for example 60 of 80 health gives 75, which still keeps the
        // shell.
        this.currentPercent = (int)((float)health / ((float)origionalHealth) * 100);
        base.ChangeHealth();
    }



}

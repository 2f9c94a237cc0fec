/*
 * A projectile that stays kinematic and asleep until Throw launches it with a random impulse. It
 * destroys itself when it passes finalX or hits something, and reports hits through the static Hit
 * event together with the firing weapon. Initialize looks up the weapon by name, stamps it with
 * the shared MainChar signature and subscribes to pause events, which OnDestroy removes again.
 * Count reads and writes the weapon's count and raises bulletCountChanged on each write.
 */
using UnityEngine;



/// <summary>
/// Handlers receive the object struck and the weapon that fired the bullet.
/// </summary>
public delegate void BulletEvents(GameObject other, Weapon weaponRef);
/// <summary>
/// Raised on every Count write that has a weapon to store it in.
/// </summary>
public delegate void BulletCountChangeEvents(Weapon weaponRef);


public class Bullet : MonoBehaviour
{
    [SerializeField]
    protected Weapon weaponRef;

    [SerializeField]
    protected Rigidbody2D rigid;

    [SerializeField]
    protected Collider2D coll;

    [SerializeField]
    protected AudioClip audioClip;

    [SerializeField]
    protected TrailRenderer trailRenderer;

    [SerializeField]
    protected int signature = 0;

    /// <summary>
    /// Set by the pause handlers and reset to false by Initialize.
    /// </summary>
    protected bool paused = false;

    /// <summary>
    /// Right edge in world x. The default of 8 only applies until Throw replaces it with its own
    /// argument, which defaults to 5.
    /// </summary>
    protected float finalX = 8f;

    public static event BulletEvents Hit;
    public static event BulletCountChangeEvents bulletCountChanged; 

	public virtual void Initialize(string nameOfWeapon)
	{
		rigid = GetComponent<Rigidbody2D>();
		coll = GetComponent<Collider2D>();
        trailRenderer = GetComponent<TrailRenderer>();

        if (rigid != null)
        {
            rigid.Sleep();
            rigid.isKinematic = true;
        }

        if (trailRenderer != null)
        {
            trailRenderer.sortingLayerName = "Effects";
        }

        weaponRef = WeaponsManager.Instance.GetWeaponByName(nameOfWeapon);

        // Each non-shotgun bullet advances the shared counter. Shotgun bullets reuse the current
        // value, so consecutive shotgun bullets carry the same signature.
        if(!weaponRef.Name.Equals("Shotgun"))
        {
            MainChar.signature ++;
        }


        weaponRef.signature = MainChar.signature;

        HudUI.GAME_PAUSED += OnGamePausedHandler;
        PauseUI.GAME_UN_PAUSED += OnGameUnPausedHandler;
        paused = false;
    }

    protected virtual void OnGamePausedHandler()
    {
        paused = true;
    }

    protected virtual void OnGameUnPausedHandler()
    {
        paused = false;
    }


    protected virtual void FixedUpdate()
    {
        // Only the x position is checked. A bullet leaving any other way is removed by a "bounds"
        // contact instead.
        if(transform.position.x >= finalX)
        {
            DestroyGameObject();
        }
    }

	public void Throw(Vector2 vel, float angle, float finalX = 5f)
	{
        this.finalX = finalX;
        // Detaching moves the bullet in world space, independent of whatever held it.
        transform.parent = null;
        transform.eulerAngles = new Vector3(0f, 0f, angle);

        if (rigid != null)
        {
            // Only shotgun bullets play their clip at launch.
            if (audioClip != null && weaponRef.Name.Equals("Shotgun"))
            {
                SFXManager.Instance.PlaySound(audioClip);
            }

            rigid.WakeUp();
            rigid.isKinematic = false;

            // transform.right follows the rotation set above, so an angle of 90 pushes along world
            // up. The integer Random.Range gives 40 to 69.
            rigid.AddForce(transform.right * Random.Range(40, 70), ForceMode2D.Impulse);
        }
	}

    protected virtual void OnCollisionEnter2D(Collision2D other) 
    {
        // A "bounds" contact removes the bullet silently. A "weapon" contact is ignored and the
        // bullet survives. Any other contact raises Hit first and then destroys the bullet.
        if (other.gameObject.tag.Equals("bounds"))
        {
            DestroyGameObject();
        }
        else if(!other.gameObject.tag.Equals("weapon"))
        {
            DispatchEvent(other.gameObject);
            DestroyGameObject();
        }    
    }

    protected virtual void OnTriggerEnter2D(Collider2D other) 
    {
        if (other.gameObject.tag.Equals("bounds"))
        {
            DestroyGameObject();
        }
        else if(!other.gameObject.tag.Equals("weapon"))
        {
            DispatchEvent(other.gameObject);
            DestroyGameObject();
        }    
    }

    /// <summary>
    /// Despite its name, this property reads and toggles the trail renderer. With no trail it
    /// reports true and ignores writes.
    /// </summary>
    protected bool SetVisible
    {
        get
        {
            if(trailRenderer != null)
            {
                return trailRenderer.enabled;
            }

            return true;
        }

        set 
        {
            if(trailRenderer != null)
            {
                trailRenderer.enabled = value;
            }
        }
    }

    protected virtual void DispatchEvent(GameObject other)
    {
        if(Hit != null)
        {
            Hit(other, weaponRef);
        }
    }

    protected virtual void DestroyGameObject()
    {
        // Hiding the trail stops it from drawing during the rest of the frame before destruction
        // takes effect.
        SetVisible = false;
        Destroy(gameObject);
    }

    public override string ToString ()
	{
		return "Bullet";
	}

    public Weapon Weapon
    {
        get
        {
            return weaponRef;
        }
    }

    /// <summary>
    /// Without a weapon, get returns 0 and set does nothing, including not raising the event.
    /// </summary>
    public virtual int Count
    {
        set
        {
            if(weaponRef != null)
            {
                weaponRef.Count = value;
                if(bulletCountChanged != null){bulletCountChanged(weaponRef);}
            }
        }

        get
        {
            if(weaponRef != null)
            {
                return weaponRef.Count;
            }

            return 0;
        }
    }

    protected virtual void OnDestroy()
    {
        HudUI.GAME_PAUSED -= OnGamePausedHandler;
        PauseUI.GAME_UN_PAUSED -= OnGameUnPausedHandler;
    }
}

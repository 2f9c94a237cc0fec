// Prefab templates of the round side (under SceneKit.Prefabs, never active in the hierarchy): the hero, the
// bullets, the weapon icons, the secondary weapons, the give-away rewards and their bubble, the coin pouch,
// the effects, and the pooled tap effect, multikill text and coin message.
using System.Collections.Generic;
using System.Linq;
using DragonBones;
using UnityEngine;
using UnityEngine.UI;

public static partial class RoundScene
{
    static MainChar heroPrefab;
    static Bullet bulletPrefab;
    static GameObject enemyBulletPrefab;
    static List<Transform> weaponIconPrefabs;
    static List<GameObject> secondaryWeaponPrefabs;
    static List<GiveAwayWeapon> giveAwayPrefabs;
    static GiveAwayWeaponHolder giveAwayHolderPrefab;
    static CoinPouchHandler coinPouchPrefab;
    static GameObject tapPrefab;
    static GameObject multikillPrefab;
    static CallBackScript messagePrefab;

    static readonly string[] WeaponNames = { "Shotgun", "Mp5", "M29", "Handgun", "Moltov", "Kamikaze Bee", "Penguin" };
    static readonly string[] PrimaryWeaponNames = { "Shotgun", "Mp5", "M29", "Handgun" };
    static readonly string[] RewardNames = { "Coin", "Health", "Potions", "Beaver", "Pig", "Chicken" };

    static void BuildPrefabs()
    {
        // The bullet of the hero's guns (and of the Pig): a small trigger on the bullet layer.
        GameObject bullet = SceneKit.Prefab("Bullet", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(TrailRenderer), typeof(Bullet));
        bullet.layer = BulletLayer;
        BoxCollider2D bulletBox = bullet.GetComponent<BoxCollider2D>();
        bulletBox.size = new Vector2(0.3f, 0.3f);
        bulletBox.isTrigger = true;
        bulletPrefab = bullet.GetComponent<Bullet>();
        SceneKit.Set(bulletPrefab, "rigid", bullet.GetComponent<Rigidbody2D>());
        SceneKit.Set(bulletPrefab, "coll", bulletBox);
        SceneKit.Set(bulletPrefab, "trailRenderer", bullet.GetComponent<TrailRenderer>());

        // The hero: kinematic body, a box reaching the point the enemies walk to, the hand the shots start from.
        GameObject hero = SceneKit.Prefab("MainChar", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(UnityArmatureComponent), typeof(MainChar));
        hero.transform.position = HeroPosition;
        hero.tag = "Player";
        hero.layer = AllyLayer;
        hero.GetComponent<Rigidbody2D>().isKinematic = true;
        hero.GetComponent<BoxCollider2D>().size = new Vector2(1.5f, 2f);
        GameObject hand = SceneKit.Obj("hand", hero.transform, HeroPosition + new Vector3(0.6f, 0.4f, 0f));
        heroPrefab = hero.GetComponent<MainChar>();
        SceneKit.Set(heroPrefab, "hand", hand.transform);
        heroPrefab.BulletRef = bulletPrefab;

        // The FlyChar's and Gunner's shot: tweened to its target (Chicken ignores it by name).
        enemyBulletPrefab = SceneKit.Prefab("EnemyBullet", typeof(BoxCollider2D));
        enemyBulletPrefab.tag = "enemy";
        enemyBulletPrefab.layer = EnemyLayer;
        enemyBulletPrefab.GetComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
        enemyBulletPrefab.GetComponent<BoxCollider2D>().isTrigger = true;

        // Weapon icons placed in the slots: the Button's interactable follows the count; a click on a primary
        // weapon's icon switches to it (CallBackScript.OnWeaponIconClick). Secondary icons are dragged out
        // instead (a click would make the hero hold a weapon he cannot fire), so they get no listener. The
        // Shotgun's never-empty clip is marked "infinite". The Button's transition dims an icon that is not
        // interactable (an empty weapon): WeaponsUI only starts a drag from a fully opaque icon.
        weaponIconPrefabs = new List<Transform>();
        foreach (string name in WeaponNames)
        {
            GameObject icon = SceneKit.Prefab(name, typeof(SpriteRenderer), typeof(Button), typeof(CallBackScript), typeof(IconTransition));
            CallBackScript callBack = icon.GetComponent<CallBackScript>();
            string weaponName = name;
            if (PrimaryWeaponNames.Contains(name))
                icon.GetComponent<Button>().onClick.AddListener(() => callBack.OnWeaponIconClick(weaponName));
            if (name == "Shotgun")
                SceneKit.Obj("infinite", icon.transform);
            weaponIconPrefabs.Add(icon.transform);
        }

        // Secondary weapons, dragged out of their slot (named as WeaponsUI.PerformAction compares them).
        secondaryWeaponPrefabs = new List<GameObject>();
        GameObject penguin = SceneKit.Prefab("Penguin", typeof(BoxCollider2D), typeof(UnityArmatureComponent), typeof(Penguin));
        penguin.layer = BulletLayer;
        penguin.GetComponent<Penguin>().feetObject = Effect("PenguinFeet");
        secondaryWeaponPrefabs.Add(penguin);

        GameObject bee = SceneKit.Prefab("Kamikaze Bee", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(KamikazeBee));
        bee.layer = BulletLayer;
        GameObject beeBlast = SceneKit.Prefab("BeeBlast", typeof(UnityArmatureComponent), typeof(Blast));
        bee.GetComponent<KamikazeBee>().blast = beeBlast;
        secondaryWeaponPrefabs.Add(bee);

        GameObject molotov = SceneKit.Prefab("Moltov", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Molotov));
        molotov.layer = BulletLayer;
        molotov.GetComponent<Molotov>().blast = Effect("MolotovBlast").gameObject;
        GameObject arm = SceneKit.Prefab("FireArm", typeof(UnityArmatureComponent), typeof(FireArms));
        SceneKit.Set(molotov.GetComponent<Molotov>(), "arm", arm);
        secondaryWeaponPrefabs.Add(molotov);

        // Give-away rewards: one per weapon and per reward name, shown inside the bubble.
        giveAwayPrefabs = new List<GiveAwayWeapon>();
        foreach (string name in WeaponNames.Concat(RewardNames))
            giveAwayPrefabs.Add(SceneKit.Prefab(name, typeof(SpriteRenderer), typeof(GiveAwayWeapon)).GetComponent<GiveAwayWeapon>());

        // The give-away bubble, tapped to reveal its reward.
        GameObject holder = SceneKit.Prefab("GiveAwayWeaponHolder", typeof(BoxCollider2D), typeof(UnityArmatureComponent), typeof(GiveAwayWeaponHolder));
        holder.tag = "giveaway";
        holder.layer = PickupLayer;
        holder.GetComponent<BoxCollider2D>().size = new Vector2(1.2f, 1.2f);
        holder.GetComponent<BoxCollider2D>().isTrigger = true;
        GameObject placeHolder = SceneKit.Obj("PlaceHolder", holder.transform);
        giveAwayHolderPrefab = holder.GetComponent<GiveAwayWeaponHolder>();
        SceneKit.Set(giveAwayHolderPrefab, "_armatureComponent", holder.GetComponent<UnityArmatureComponent>());
        SceneKit.Set(giveAwayHolderPrefab, "placeHolder", placeHolder.transform);

        // The flying coin pouch, tapped to collect it.
        GameObject pouch = SceneKit.Prefab("CoinPouch", typeof(BoxCollider2D), typeof(UnityArmatureComponent), typeof(CoinPouchHandler));
        pouch.tag = "CoinPouch";
        pouch.layer = PickupLayer;
        pouch.GetComponent<BoxCollider2D>().isTrigger = true;
        coinPouchPrefab = pouch.GetComponent<CoinPouchHandler>();
        SceneKit.Set(coinPouchPrefab, "coll", pouch.GetComponent<BoxCollider2D>());

        // Pooled effects: the hit tap, the multikill text and the floating coin message.
        tapPrefab = SceneKit.Prefab("Tap", typeof(CallBackScript), typeof(TapClip));
        multikillPrefab = SceneKit.Prefab("Multikill", typeof(UnityArmatureComponent), typeof(MultikillReleaseScript));
        GameObject message = SceneKit.Prefab("Message", typeof(CallBackScript));
        SceneKit.Obj("Text", message.transform, typeof(TextMesh));
        messagePrefab = message.GetComponent<CallBackScript>();
    }

    /// <summary>A one-shot armature effect, removed after its state loops once (ArmatureComponentRemoveScript).</summary>
    static ArmatureComponentRemoveScript Effect(string name)
    {
        GameObject go = SceneKit.Prefab(name, typeof(UnityArmatureComponent), typeof(ArmatureComponentRemoveScript));
        SceneKit.Set(go.GetComponent<ArmatureComponentRemoveScript>(), "_armatureComponent", go.GetComponent<UnityArmatureComponent>());
        return go.GetComponent<ArmatureComponentRemoveScript>();
    }
}

/// <summary>
/// The weapon icon's Button transition, as the Inspector set it: the icon's sprite is drawn at full alpha while
/// the Button is interactable and at half alpha while it is not.
/// </summary>
public class IconTransition : MonoBehaviour
{
    void Update()
    {
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        Color color = sprite.color;
        color.a = GetComponent<Button>().interactable ? 1f : 0.5f;
        sprite.color = color;
    }
}

/// <summary>
/// The hit effect's animation clip, as the Animator played it: the clip lasts half a second and its
/// closing animation event calls CallBackScript.Release, which returns the effect to TapObjectPool.
/// </summary>
public class TapClip : MonoBehaviour
{
    float left;

    void OnEnable()
    {
        left = 0.5f;
    }

    void Update()
    {
        left -= Time.deltaTime;
        if (left <= 0f)
            GetComponent<CallBackScript>().Release();
    }
}

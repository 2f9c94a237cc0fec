/*
 * A thrown bottle that explodes when it falls below y = -1. It leaves a pooled blast effect and
 * destroys itself. On destruction it spawns a damage blast and attaches a burning arm to each
 * enemy in range.
 */
using UnityEngine;

public class Molotov : KamikazeBee {
    [SerializeField]
    private GameObject arm;
    private bool fell;
    /// <summary>
    /// base.Update is not called, so only the fall check runs each frame.
    /// </summary>
    protected override void Update()
    {
        if (transform.position.y < -1)
        {
            GameObject blast = TapObjectPool.Instance.GetPooledObject();
            blast.SetActive(true);
            blast.transform.position = transform.position;
            KillMe();
        }
    }
    private void ExplosionDamage(Vector2 center, float radius) {
		Collider2D[] hitColliders = Physics2D.OverlapCircleAll(center, radius);
		int i = 0;
        GameObject damageBlast = Instantiate(blast, center, Quaternion.identity);
        damageBlast.GetComponent<ArmatureComponentRemoveScript>().Initialize("Blast");
        while (i < hitColliders.Length) {
            // Only colliders carrying an IEnemyCharacter get an arm.
            if (hitColliders[i].GetComponent<IEnemyCharacter>() != null) {
                GameObject gbArm = Instantiate(arm, Vector3.zero, Quaternion.identity);
                // Parenting with worldPositionStays false keeps the zero local position, so the
                // arm sits at the enemy's origin and moves with it.
                gbArm.transform.SetParent(hitColliders[i].transform, false);
                gbArm.GetComponent<FireArms>().Initialize(weaponRef, hitColliders[i].GetComponent<IEnemyCharacter>());
            }
            i++;
        }
	}

	private void KillMe() {
        // Set before Destroy, so OnDestroy, which runs later, knows the bottle fell.
        fell = true;
        Destroy(gameObject);
        if (audioClip != null)
        {
            SFXManager.Instance.PlaySound(audioClip, false);
        }
    }

    public override string ToString() {
        return "Moltov";
    }

    /// <summary>
    /// The explosion runs after base.OnDestroy. Any enemy within radius 2 of the final position is
    /// set burning; a bottle destroyed before it fell (the scene unloading) sets nothing alight.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (fell)
            ExplosionDamage(transform.position,2f);
    }
}

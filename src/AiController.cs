using UnityEngine;

/// <summary>
/// A character that the computer moves with its NavMeshAgent and that fires at the player.
/// </summary>
public class AiController : BaseCharacterController {

    public enum AiTypes {
        enemy
    }

    public enum MotionStates {
        idle,
        waiting,
        running
    }

    public AiTypes aiType;
    public MotionStates currentMotionState;
    public NavMeshAgent meshAgent;
    public OverMind overMind;
    public Vector3 currentWaypoint;
    public bool combatMode;
    public float velocityMultipler = 3.5f;

    /// <summary>
    /// The walking speed while running, 0 otherwise.
    /// </summary>
    public float animatorSpeed {
        get { return currentMotionState == MotionStates.running ? velocityMultipler : 0; }
    }

    protected new void Awake() {
        base.Awake();
        meshAgent = GetComponent<NavMeshAgent>();
        overMind = OverMind.Instance;
    }

    /// <summary>
    /// One round at the player when the weapon is ready; it misses when Random.value falls below the inaccuracy.
    /// </summary>
    public void TryAttack() {
        if (weapons.isAttacking || weapons.isReloading || weapons.clipEmpty)
            return;

        Weapons.WeaponInfo info = weapons.currentWeapon.info;
        weapons.currentWeapon.nextAttackEvent = Time.fixedTime + info.attackRate;
        weapons.currentWeapon.ammoInClip--;
        animator.SetBool("attack", true);

        if (Random.value >= info.inaccuracy)
            overMind.playerController.OnDamage((int)info.damage, _transform.position, false, false, false);
    }

    public void TryReload() {
        if (!weapons.hasAmmo || weapons.isReloading)
            return;

        animator.SetBool("reload", true);
        StartCoroutine(Reload(weapons.currentWeapon));
    }

    protected override void Reloaded() {
        animator.SetBool("reload", false);
    }

    void DelayedDeath() {
        Destroy(gameObject);
    }
}

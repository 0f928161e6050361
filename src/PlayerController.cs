using UnityEngine;

/// <summary>
/// The player: fires at what the crosshair covers, turns the aim by the touch controls, throws grenades and dies at 0
/// hp.
/// </summary>
public class PlayerController : BaseCharacterController {

    /// <summary>
    /// The weapon's transform; grenades start at it.
    /// </summary>
    public Transform weapon;
    public GameObject granadePrefab;
    /// <summary>
    /// Degrees of turn for each pixel that a finger drags on the Joystick area.
    /// </summary>
    public float touchTurnSpeed = 0.1f;
    /// <summary>
    /// Degrees of turn at a full deflection of a Joy2.
    /// </summary>
    public float joyTurnSpeed = 30;

    private bool granadeMode;
    private bool wasAttacking;
    private Vector2 aim;
    private Vector2 savedAim;
    private Joy2 joy2;

    void Awake() {
        base.Awake();
        OnDamage = Damage;

        // Slot keys 2 to 4 are the ones that the weapon buttons and the HUD use; GUIController.Start reads them.
        AddWeapon(2, Weapons.WeaponSlots.HANDGUN, 0);
        AddWeapon(3, Weapons.WeaponSlots.RIFLE, GameManager.Instance.selectedWeaponId);
        AddWeapon(4, Weapons.WeaponSlots.HEAVY, 1);
        weapons.currentSlot = 2;
        UpdateSelectedWeapon();

        joy2 = (Joy2)FindObjectOfType(typeof(Joy2));
    }

    void Update() {
        if (dead)
            return;

        Turn();

        bool attacking = PlayerInput.Instance.attacking;
        if (granadeMode) {
            // One grenade for each press.
            if (attacking && !wasAttacking)
                ThrowGranade();
        }
        else if (attacking) {
            Fire();
        }
        wasAttacking = attacking;
    }

    /// <summary>
    /// Keeps the aim that a finger's drag starts from.
    /// </summary>
    public void SavePosition() {
        savedAim = aim;
    }

    /// <summary>
    /// The aim is the saved one turned by the drag: a Joy2's from its start position when it holds a finger, else the
    /// Joystick's while it is rotating. Yaw turns the player, pitch its camera.
    /// </summary>
    void Turn() {
        Vector2 drag;
        if (joy2 && joy2.lastFingerId != -1)
            drag = (joy2.position - joy2.startPosition) * joyTurnSpeed;
        else if (Joystick.Instance && Joystick.Instance.rotating)
            drag = (Joystick.Instance.position - Joystick.Instance.startPosition) * touchTurnSpeed;
        else
            return;

        aim = new Vector2(savedAim.x + drag.x, Mathf.Clamp(savedAim.y - drag.y, -60, 60));
        transform.rotation = Quaternion.Euler(0, aim.x, 0);
        Camera.main.transform.localRotation = Quaternion.Euler(aim.y, 0, 0);
    }

    public void SelectWeapon(int slot) {
        weapons.currentSlot = slot;
        UpdateSelectedWeapon();
        GUIController.Instance.ChangeWeapon(slot);
        GUIController.Instance.UpdateAmmo();
    }

    void Fire() {
        if (weapons.isAttacking || weapons.isReloading)
            return;

        if (weapons.clipEmpty) {
            if (weapons.hasAmmo)
                StartReload();
            return;
        }

        WeaponSetup.WeaponSlot current = weapons.currentWeapon;
        Weapons.WeaponInfo info = current.info;
        current.nextAttackEvent = Time.fixedTime + info.attackRate;
        current.ammoInClip--;

        Transform view = Camera.main.transform;
        Vector3 spread = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * info.inaccuracy;
        RaycastHit hit;
        if (Physics.Raycast(view.position, view.forward + spread, out hit, Mathf.Infinity, weapons.hitLayer) && hit.collider.tag == "Enemy") {
            bool headshot = Random.value < info.critChance;
            hit.collider.GetComponent<BaseCharacterController>().OnDamage((int)info.damage, hit.point, headshot, true, false);
            if (headshot)
                GUIController.Instance.HeadShot();
        }

        GUIController.Instance.UpdateAmmo();

        if (weapons.clipEmpty && weapons.hasAmmo)
            StartReload();
    }

    void StartReload() {
        GUIController.Instance.Reloading(weapons.currentWeapon.info.reloadRate);
        StartCoroutine(Reload(weapons.currentWeapon));
    }

    protected override void Reloaded() {
        GUIController.Instance.UpdateAmmo();
    }

    public void ToggleGranadeMode() {
        granadeMode = !granadeMode;
        GranadePath.Instance.enabled = granadeMode;
    }

    /// <summary>
    /// Throws from the start of the arc that GranadePath draws, with its start velocity.
    /// </summary>
    void ThrowGranade() {
        if (GameSettings.Instance.granades <= 0)
            return;

        Vector3 start = weapon.position + weapon.right * 0.3f;
        Vector3 velocity = (weapon.forward + Vector3.up * 0.5f) * GranadePath.Instance.fireStrength * 5 * Time.fixedDeltaTime;
        var granade = (GameObject)Instantiate(granadePrefab, start, Quaternion.identity);
        granade.GetComponent<Rigidbody>().velocity = velocity;

        GameSettings.Instance.granades--;
        GUIController.Instance.UpdateGranadesAmount();
    }

    void Damage(int amount, Vector3 hitPoint, bool headshot, bool damageByPlayer, bool explosion) {
        if (dead)
            return;

        hp -= amount;
        GUIController.Instance.UpdateHpBar((float)hp / maxHp, maxHp);
        GUIController.Instance.StartCoroutine(GUIController.Instance.FlashWhenHit());

        if (hp <= 0) {
            dead = true;
            GameManager.Instance.GameOver(false);
        }
    }
}

using System.Collections;
using UnityEngine;

/// <summary>
/// What the player and the enemies share: hit points, weapon slots, reloading and the damage callback.
/// </summary>
public class BaseCharacterController : MonoBehaviour {

    public delegate void DamageHandler(int amount, Vector3 hitPoint, bool headshot, bool damageByPlayer, bool explosion);

    public WeaponSetup weapons = new WeaponSetup();
    public Animator animator;
    public IKManager ikManager;
    public GameObject character;
    public GameObject ragdoll;
    public int hp;
    public int maxHp = 100;
    public bool dead;
    public DamageHandler OnDamage;

    protected Transform _transform;

    protected void Awake() {
        _transform = transform;
        animator = GetComponent<Animator>();
        ikManager = GetComponent<IKManager>();
        hp = maxHp;
    }

    /// <summary>
    /// Puts a weapon with a full clip under key; its prefab, where it has one, is placed hidden on the weapon bone.
    /// </summary>
    public void AddWeapon(int key, Weapons.WeaponSlots slot, int id) {
        var weapon = new WeaponSetup.WeaponSlot { slot = slot, id = id };
        Weapons.WeaponInfo info = weapon.info;
        weapon.ammoInClip = info.clipSize ?? 0;
        weapon.hasAmmo = info.maxAmmo ?? 0;

        if (info.weaponObject) {
            var weaponObject = (GameObject)Instantiate(info.weaponObject);
            weaponObject.transform.parent = weapons.weaponBone;
            weaponObject.transform.localPosition = Vector3.zero;
            weaponObject.transform.localRotation = Quaternion.identity;
            weaponObject.SetActive(false);
            weapon.weaponObject = weaponObject.GetComponent<WeaponManager>();
        }

        weapons.slots[key] = weapon;
    }

    /// <summary>
    /// The key when it holds a weapon, else the current slot.
    /// </summary>
    public int TryToSelectSlot(int key) {
        return weapons.slots.ContainsKey(key) ? key : weapons.currentSlot;
    }

    /// <summary>
    /// Shows the current slot's weapon object and hides the others.
    /// </summary>
    public void UpdateSelectedWeapon() {
        foreach (var slot in weapons.slots) {
            if (slot.Value.hasWeaponObject)
                slot.Value.weaponObject.gameObject.SetActive(slot.Key == weapons.currentSlot);
        }
        weapons.lastSlot = weapons.currentSlot;
    }

    public void ExplosionHit(Vector3 position) {
        OnDamage(hp, position, false, true, true);
    }

    /// <summary>
    /// Refills the clip from the ammo left once reloadRate has passed on the fixed clock that isReloading reads.
    /// </summary>
    protected IEnumerator Reload(WeaponSetup.WeaponSlot weapon) {
        weapon.nextReloadEvent = Time.fixedTime + weapon.info.reloadRate;
        while (Time.fixedTime < weapon.nextReloadEvent)
            yield return new WaitForFixedUpdate();

        int refill = Mathf.Min(weapon.info.clipSize.Value - weapon.ammoInClip, weapon.hasAmmo);
        weapon.ammoInClip += refill;
        weapon.hasAmmo -= refill;
        Reloaded();
    }

    protected virtual void Reloaded() {
    }
}

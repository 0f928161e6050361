using UnityEngine;
using System;
using Random = System.Random;
using System.Collections.Generic;

/// <summary>
/// Setup class that collects information about the currently equipped weapon, weapon bone on the hand,
/// what layers can be hit with bullets, the weapon's selection state and attacking state,
/// and how the enemy the player hit should respond to being shot.
/// This class is serializable.
/// </summary>
[Serializable]
public class WeaponSetup
{
	/// <summary>
	/// One equipped weapon; slot and id together select its stats from Weapons.GetWeaponInfo.
	/// </summary>
	public class WeaponSlot
	{
		public Weapons.WeaponSlots slot; //Inheritedship of weapon type

		public int id; //WeaponSlot-specific weapon id 

		public bool used; 

		public WeaponManager weaponObject; //Weapon prefab

		public int ammoInClip; //Number of bullets left in current weapon clip
		public int hasAmmo; //Number of bullets left

		public float nextAttackEvent;
		public float nextReloadEvent;

		/// <summary>
		/// Uses Unity's overloaded bool test, so a destroyed weapon object also counts as absent.
		/// </summary>
		public bool hasWeaponObject
		{
			get
			{
				return weaponObject ? true : false;
			}
		}

		public Weapons.WeaponFlags flags
		{
			get
			{
				return Weapons.GetWeaponFlags(slot);
			}
		}

		/// <summary>
		/// Builds a new WeaponInfo on each read, which also reloads the icon and prefab through
		/// Resources.Load.
		/// </summary>
		public Weapons.WeaponInfo info
		{
			get
			{
				return Weapons.GetWeaponInfo(slot,id);
			}
		}

		public Transform weaponTransform
		{
			get
			{
				return weaponObject.transform;
			}
		}
	}

	#region Variables

    /// <summary>
    /// Keyed by slot number; the HUD expects keys 2, 3 and 4 to exist.
    /// </summary>
    public Dictionary<int, WeaponSlot> slots = new Dictionary<int, WeaponSlot>();
    
    public Transform weaponBone;
	public LayerMask hitLayer;
	public HitEvent[] hitEvents;

	public float nextSelectionEvent;

	public int currentSlot;
	public int lastSlot;

	#endregion

	#region Getters

	//Weapon the player is using
	public WeaponSlot currentWeapon
	{
		get
		{
			// Throws KeyNotFoundException if currentSlot has no entry in slots.
			return slots[currentSlot];
		}
	}

	//Check if clip is empty
	public bool clipEmpty
	{
		get
		{
			return currentWeapon.ammoInClip <= 0 ? true : false;
		}
	}

	//Check if clip is full
	public bool clipFull
	{
		get
		{
            // An int compared with a null int? is false, so a weapon without clipSize never
            // reports a full clip.
            return
                currentWeapon.ammoInClip == currentWeapon.info.clipSize 
                    ? true 
                    : false;
		}
	}

	//Check if player has ammo
	public bool hasAmmo
	{
		get
		{
			return currentWeapon.hasAmmo > 0 ? true : false;
		}
	}

	//Return how many clips player has left
	public int clipsLeft
	{
		get
		{
			// clipSize is int?, so a null clipSize makes the division null and the cast throws;
			// zero throws DivideByZeroException. Integer division drops partial clips, e.g. 25
			// rounds with clipSize 12 gives 2.
			return (int)(currentWeapon.hasAmmo/currentWeapon.info.clipSize);
		}
	}

	//Check if the current weapon set is in selection event (switching between weapons)
	public bool isSelection
	{
		get
		{
			// Timers are absolute Time.fixedTime stamps; the state holds until the clock passes
			// the stored value.
			return Time.fixedTime < nextSelectionEvent ? true : false;
		}
	}

	//Check if the current weapon set is in attacking event
	public bool isAttacking
	{
		get
		{
            return Time.fixedTime < currentWeapon.nextAttackEvent ? true : false;
		}
	}

	//Check if the current weapon set is in reloading event (switching between clips)
	public bool isReloading
	{
		get
		{
			return Time.fixedTime < currentWeapon.nextReloadEvent ? true : false;
		}
	}

	//Check if current weapon is capable of aiming
	public bool canAim
	{
		get
		{
			// Aiming is blocked while switching weapons or reloading, even if the weapon type
			// allows it.
			if(currentWeapon.flags.canAim && !isSelection && !isReloading)
            {
				return true;
			}
			else
            {
				return false;
			}
		}
	}

	public Weapons.WeaponMotionData currentWeaponMotionData
	{
		get
		{
			return Weapons.GetWeaponMotionData(currentWeapon.slot,currentWeapon.id);
		}
	}

	#endregion
	#region Hit Event
	[Serializable]
	public class HitEvent
	{
		public string hitTag;
		public Transform root;
		public ParticleEmitter[] emittOnHit;
		public AudioClip audioClip;
	}
	#endregion
}

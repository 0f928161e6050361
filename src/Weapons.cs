/*
 * Serves fixed per-weapon tables through static lookups keyed by weapon slot and, for some slots,
 * an id. GetWeaponFlags returns aim and left-hand IK switches per slot, and GetWeaponMotionData
 * returns four animation indices. GetWeaponInfo returns stats together with a prefab and an icon
 * loaded from Resources. An unmatched slot logs an error and, like an unmatched id, yields the
 * struct's default value.
 */
using UnityEngine;

/// <summary>
/// Class for weapon's info.
/// </summary>
public class Weapons
{
	#region Weapon Info

	/// <summary>
	/// Declaration order gives the values 0 to 6, so HANDGUN is 2, SHOTGUN 3 and RIFLE 4.
	/// </summary>
	public enum WeaponSlots
	{
		UNARMED,
		MELEE,
		HANDGUN,
		SHOTGUN,
		RIFLE,
		HEAVY,
		SNIPER
	}

	public enum AttackType
	{
		none,
		melee,
		raycast,
		projectile
	};

	public static WeaponFlags GetWeaponFlags(WeaponSlots slot)
	{
		// Starts as the default with every flag false, which a slot without a case returns after
		// the error log.
		var flags = new WeaponFlags();

		switch(slot)
		{
		case WeaponSlots.UNARMED:
			flags = new WeaponFlags(false,false,false,false);
			break;
		case WeaponSlots.MELEE:
			flags = new WeaponFlags(true,false,false,false);
			break;
		case WeaponSlots.HANDGUN:
			// Arguments are canAim, then left-hand IK on aim, walk and run; the handgun and
			// shotgun leave IK off while walking.
			flags = new WeaponFlags(true,true,false,true);
			break;
		case WeaponSlots.SHOTGUN:
			flags = new WeaponFlags(true,true,false,true);
			break;
		case WeaponSlots.RIFLE:
			flags = new WeaponFlags(true,true,true,true);
			break;
		case WeaponSlots.SNIPER:
			flags = new WeaponFlags(true,true,true,true);
			break;
		case WeaponSlots.HEAVY:
			flags = new WeaponFlags(true,true,true,true);
			break;
		default:
			Debug.LogError("Wrong weapon slot");
			break;
		}

		return flags;
	}

	public struct WeaponFlags
	{
		public bool canAim;
		public bool useLeftHandIKOnAim;
		public bool useLeftHandIKOnWalk;
		public bool useLeftHandIKOnRun;

		public WeaponFlags(bool canAim,bool useLeftHandIKOnAim,bool useLeftHandIKOnWalk,bool useLeftHandIKOnRun)
		{
			this.canAim = canAim;
			this.useLeftHandIKOnAim = useLeftHandIKOnAim;
			this.useLeftHandIKOnWalk = useLeftHandIKOnWalk;
			this.useLeftHandIKOnRun = useLeftHandIKOnRun;
		}
	}

	public static WeaponMotionData GetWeaponMotionData(WeaponSlots slot, int id)
	{
		var data = new WeaponMotionData();

		switch(slot)
		{
		case WeaponSlots.UNARMED:
			data = new WeaponMotionData(0,0,0,0);
			break;
		case WeaponSlots.MELEE:
			data = new WeaponMotionData(0,0,0,0);
			break;
		case WeaponSlots.HANDGUN:
			data = new WeaponMotionData(1,1,1,1);
			break;
		case WeaponSlots.SHOTGUN:
			data = new WeaponMotionData(2,2,4,4);
			break;
		case WeaponSlots.RIFLE:
			data = new WeaponMotionData(2,2,2,2);
			break;
		case WeaponSlots.SNIPER:
			data = new WeaponMotionData(2,2,2,2);
			break;
		case WeaponSlots.HEAVY:
			// Only the heavy slot varies by id here; any id other than 0 or 1 leaves every index
			// at 0.
			switch(id)
			{
			case 0:
				data = new WeaponMotionData(2,3,3,3);
				break;
			case 1:
				data = new WeaponMotionData(2,2,3,2);
				break;
			}
			break;
		default:
			Debug.LogError("Wrong weapon slot");
			break;
		}

		return data;
	}

	public struct WeaponMotionData
	{
		public int movementBase;
		public int movementDirectional;
		public int attack;
		public int reload;

		public WeaponMotionData(int movementBase,int movementDirectional,int attack,int reload)
		{
			this.movementBase = movementBase;
			this.movementDirectional = movementDirectional;
			this.attack = attack;
			this.reload = reload;
		}
	}

	public static WeaponInfo GetWeaponInfo(WeaponSlots slot,int id)
	{
		// Each call builds a new struct and, for armed weapons, calls Resources.Load for the
		// prefab and the icon, so every read of a WeaponSetup info property repeats these loads.
		var info = new WeaponInfo();
		
		switch(slot)
		{
		case WeaponSlots.UNARMED:
			// Unarmed passes null clip size and ammo, so nullable arithmetic on them yields null;
			// melee passes 0 instead.
			info = new WeaponInfo("Unarmed",AttackType.none,0f,0f,0f,0f,0f,null,null,null,null);		
			break;
		case WeaponSlots.MELEE:
			switch(id)
			{
			case 0:
				info = new WeaponInfo("Melee",AttackType.melee,0.85f,0f,0f,25f,0f,0,0,null,LoadIcon("fist"));	
				break;
			case 1:
				info = new WeaponInfo("Melee",AttackType.melee,0.85f,0f,0f,1f,0f,0,0,null,LoadIcon("fist"));
				break;
			}
			break;
		case WeaponSlots.HANDGUN:
			switch(id)
			{
			case 0:
				// Arguments in order are name, attack type, attack rate, reload rate, inaccuracy,
				// damage, crit chance, clip size, max ammo, prefab and icon. Ids 0 and 1 share
				// model and ammo but differ in rate, inaccuracy and damage, 15 against 1.
				info = new WeaponInfo("Glock18",AttackType.raycast, 0.275f,1.7f,0.017f,15f,0.1f,12,480,LoadWeaponGameObject("Glock18"),LoadIcon("w01")); 
				break;
			case 1:
				info = new WeaponInfo("Glock18",AttackType.raycast, 0.375f,1.7f,0.085f,1f,0.1f,12,480,LoadWeaponGameObject("Glock18"),LoadIcon("w01"));
				break;
			}
			break;
			case WeaponSlots.SHOTGUN:
				info = new WeaponInfo("Remington",AttackType.raycast, 0.315f,2.5f,0.013f,20f,0.1f,8,640,LoadWeaponGameObject("Shotgun"),LoadIcon("Shotgun"));						
				break;
			case WeaponSlots.RIFLE:
				switch(id)
				{
				case 0:
					info = new WeaponInfo("M16",AttackType.raycast, 0.18f,1.8f,0f,18f,0.2f,50,250,LoadWeaponGameObject("M16"),LoadIcon("w04")); 
					break;
				case 1:
					info = new WeaponInfo("AK47",AttackType.raycast, 0.2f,1.8f,0.013f,22f,0.3f,100,300,LoadWeaponGameObject("AK47"),LoadIcon("w02"));
					break;
				case 2:
					info = new WeaponInfo("AK47",AttackType.raycast, 0.23f,1.8f,0.015f,2f,0.3f,30,1200,LoadWeaponGameObject("AK47"),LoadIcon("w02"));
					break;
				}		
				break;
			case WeaponSlots.SNIPER:
					
				break;
			case WeaponSlots.HEAVY:
				switch(id)
				{
				case 0:
					// The RPG holds one round per clip, so 100 max ammo makes 100 clips.
					info = new WeaponInfo("RPG",AttackType.projectile, 0.5f,3.5f,0f,100f,0f,1,100,LoadWeaponGameObject("RPG"),LoadIcon("RPG"));
					break;
				case 1:
					info = new WeaponInfo("MG4",AttackType.raycast, 1.05f,1.8f,0.040f,80f,0.15f,25,75,LoadWeaponGameObject("MG4"),LoadIcon("w03"));	
					break;
				}						
				break;
			default:
				Debug.LogError("Wrong weapon slot");
				break;
		}
		
		return info;
	}
	
	public struct WeaponInfo
	{	
		public string name;					//Weapon name
		public AttackType attackType;
		public float attackRate;			//Weapon rate
		public float reloadRate;			//How fast player should be able to reload
		public float inaccuracy;			//Weapon inaccuracy (if applicable)
		public float damage;				//Weapon damage
		public float critChance;
        /// <summary>
        /// Nullable so weapons without ammo can carry null; comparisons against null are false and
        /// arithmetic with it yields null.
        /// </summary>
        public int? clipSize;
        public int? maxAmmo;				//Weapon ammo quantity
		public GameObject weaponObject;	
		public Texture2D icon;
		
		public WeaponInfo(string name, AttackType attackType, float attackRate, float reloadRate, float inaccuracy, float damage, float critChance, int? clipSize, int? maxAmmo, GameObject weaponObject, Texture2D icon)
		{
			this.name = name;
			this.attackType = attackType;
			this.attackRate = attackRate;
			this.reloadRate = reloadRate;
			this.inaccuracy = inaccuracy;
			this.damage = damage;
			this.critChance = critChance;
			this.clipSize = clipSize;
			this.maxAmmo = maxAmmo;
			this.weaponObject = weaponObject;
			this.icon = icon;
		}
	}

	#endregion
	#region Getters

	/// <summary>
	/// Resources.Load returns null for a missing path, and the cast passes null through; an asset
	/// of another type makes the cast throw.
	/// </summary>
	public static Texture2D LoadIcon(string name)
	{
		return (Texture2D)Resources.Load("GUITextures/WeaponIcons2/"+name);
	}

	/// <summary>
	/// Returns the prefab asset under Prefabs/Weapons2, not an instance in the scene.
	/// </summary>
	public static GameObject LoadWeaponGameObject(string name)
	{
		return ((GameObject)Resources.Load("Prefabs/Weapons2/"+name));
	}
	#endregion
}

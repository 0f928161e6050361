/*
 * Turns presses on a UI button into game actions, chosen by the action field set on each button
 * instance. A press sets the attack flag, toggles zoom, selects weapon slots 2 to 4, or toggles
 * grenade mode. A release only clears the attack flag, so attack works as hold-to-fire.
 */
using UnityEngine;

public class GUIButton : MonoBehaviour
{
	public enum Actions
	{
		attack,
		aim,
		weapon1,
		weapon2,
		weapon3,
		granadeMode
	}

	public Actions action;

	void OnPress(bool pressed)
	{
		if (pressed)
			switch (action)
			{
			case Actions.attack:
				SingletonBehaviour<PlayerInput>.Instance.attacking = true;
				break;

			case Actions.aim:
				SingletonBehaviour<GUIController>.Instance.Zoom ();
				break;

			case Actions.weapon1:
				// weapon1 to weapon3 select slots 2 to 4, the same keys GUIController keeps ammo
				// labels for.
				SingletonBehaviour<OverMind>.Instance.playerController.SelectWeapon (2);
				break;

			case Actions.weapon2:
				SingletonBehaviour<OverMind>.Instance.playerController.SelectWeapon (3);
				break;

			case Actions.weapon3:
				SingletonBehaviour<OverMind>.Instance.playerController.SelectWeapon (4);
				break;

			case Actions.granadeMode:
				SingletonBehaviour<OverMind>.Instance.playerController.ToggleGranadeMode ();
				break;

			default:
				break;
			}
		else
			switch (action)
			{
			case Actions.attack:
				SingletonBehaviour<PlayerInput>.Instance.attacking = false;
				break;
			

			default:
				break;
			}
	}
}

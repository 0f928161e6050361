/*
 * Drives the in-game HUD and the pause, win and game-over panels by reading player, score and wave
 * state from other singletons and writing it into UI labels and sprites. Start builds a map from
 * weapon slots 2, 3 and 4 to their ammo and clip labels, which UpdateAmmo later writes through,
 * and highlights the selected weapon button. ChangeWeapon, Zoom and UpdateWeaponSelection keep the
 * weapon index, the zoom state and the highlighted button in step. Timed effects such as the wave
 * banner, headshot icon, reload bar and blood flash run on Invoke or coroutines.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GUIController : SingletonBehaviour<GUIController>
{
	public UISlider reloadingSlider;
	public UISprite headShotSprite;
	public UISprite scopeSprite;
	public UILabel hpValue;
	public UISprite hpBar;
	public UISprite screenBlood;
	public UILabel pointsLabel;
	public Transform weaponGroup;
	public UILabel waveLabel;
	public UISprite[] zoomSprites;
	public UILabel winPointsLabel;
	public UILabel winTimeLabel;
	public UILabel winKillsLabel;
	public UILabel winHeadshotsLabel;
	public GameObject gamePanel;
	public GameObject pausePanel;
	public GameObject gameOverPanel;
	public GameObject winPanel;
	public UILabel granadesLabel;

	/// <summary>
	/// Toggled by Zoom; ChangeWeapon reads it to decide whether the visible scope overlay has to
	/// move to the new weapon.
	/// </summary>
	private bool zoomEnabled = false;
	/// <summary>
	/// Zero-based button index equal to the slot number minus 2, so it picks both the "{n}Button"
	/// child and the zoomSprites entry.
	/// </summary>
	private int weaponIdx = 0;
	/// <summary>
	/// Keyed by weapon slot 2 to 4; each value holds the Ammo label at index 0 and the Clip label
	/// at index 1.
	/// </summary>
	private Dictionary<int, UILabel[]> weaponGroups = new Dictionary<int, UILabel[]> ();
	/// <summary>
	/// Half the screen size, used by FlashWhenHit as the negative bound of the random blood
	/// position.
	/// </summary>
	private Vector2 bloodOffset;

	void Start ()
	{
		bloodOffset = new Vector2 (Screen.width * 0.5f, Screen.height * 0.5f);
		pointsLabel.text = 0.ToString ();

		// This needs only weaponGroup and the default index 0, so the first button starts
		// highlighted before any weapon change.
		UpdateWeaponSelection ();

		weaponGroups.Add (2, new[] {
			weaponGroup.FindChild ("0Button").FindChild ("Ammo").GetComponent<UILabel> (),
			weaponGroup.FindChild ("0Button").FindChild ("Clip").GetComponent<UILabel> ()
		});
		weaponGroups.Add (3, new[] {
			weaponGroup.FindChild ("1Button").FindChild ("Ammo").GetComponent<UILabel> (),
			weaponGroup.FindChild ("1Button").FindChild ("Clip").GetComponent<UILabel> ()
		});
		weaponGroups.Add (4, new[] {
			weaponGroup.FindChild ("2Button").FindChild ("Ammo").GetComponent<UILabel> (),
			weaponGroup.FindChild ("2Button").FindChild ("Clip").GetComponent<UILabel> ()
		});

		// Fills the labels with full starting numbers: one full clip and how many clips maxAmmo
		// covers. For example, clipSize 12 and maxAmmo 480 show 12 and 40. The nullable ints
		// divide as int?, and any remainder is truncated.
		for (int i = 2; i <= 4; i++)
		{
			weaponGroups [i] [0].text = SingletonBehaviour<OverMind>.instance.playerController.weapons.slots [i].info.clipSize.ToString ();
			weaponGroups [i] [1].text = ((SingletonBehaviour<OverMind>.instance.playerController.weapons.slots [i].info.maxAmmo /
										 SingletonBehaviour<OverMind>.instance.playerController.weapons.slots [i].info.clipSize)).ToString ();
		}

		UpdateGranadesAmount ();
	}

	public void UpdateGranadesAmount ()
	{
		granadesLabel.text = SingletonBehaviour<GameSettings>.Instance.granades.ToString ();
	}

	public void UpdateAmmo ()
	{
		// Indexes by the current slot, so only slots 2 to 4 have entries; any other current slot
		// throws KeyNotFoundException.
		weaponGroups [SingletonBehaviour<OverMind>.instance.playerController.weapons.currentSlot] [0].text = SingletonBehaviour<OverMind>.instance.playerController.weapons.currentWeapon.ammoInClip.ToString ();
		weaponGroups [SingletonBehaviour<OverMind>.instance.playerController.weapons.currentSlot] [1].text = SingletonBehaviour<OverMind>.instance.playerController.weapons.clipsLeft.ToString ();
	}

	public void Pause ()
	{
		// A zero timeScale also stalls Invoke and WaitForSeconds, so pending banner and headshot
		// timers wait until Resume restores it.
		Time.timeScale = 0;
		gamePanel.SetActive (false);
		pausePanel.SetActive (true);
	}

	public void Resume ()
	{
		gamePanel.SetActive (true);
		pausePanel.SetActive (false);
		Time.timeScale = 1;
	}

	public void ShowWaveLabel ()
	{
		// The wave counter is zero-based, so adding one shows wave 0 as 1. The label's parent is
		// the banner that is shown now and hidden 2.5 seconds later.
		waveLabel.text = (SingletonBehaviour<OverMind>.Instance.currenWave + 1).ToString ();
		waveLabel.transform.parent.gameObject.SetActive (true);
		Invoke ("DelayedWaveLabelDisable", 2.5f);
	}

	private void DelayedWaveLabelDisable ()
	{
		waveLabel.transform.parent.gameObject.SetActive (false);
	}

	public void Restart ()
	{
		Application.LoadLevel (Application.loadedLevel);
	}

	public void MainMenu ()
	{
		Application.LoadLevel (0);
	}

	public void Quit ()
	{
		Application.Quit ();
	}

	public void NextLevel ()
	{
		// Clamped so the index never passes 9; from level 9 the same level loads again.
		Application.LoadLevel (Mathf.Clamp (Application.loadedLevel + 1, 0, 9));
	}

	public void GameOver (bool win)
	{
		gamePanel.SetActive (false);
		pausePanel.SetActive (false);

		if (win)
		{
			// A win adds two grenades to the GameSettings count before the result labels are
			// filled.
			SingletonBehaviour<GameSettings>.Instance.granades += 2;
			winPointsLabel.text = SingletonBehaviour<GlobalPlayerController>.Instance.score.ToString ();
			// Two-digit fields separated by a space; for example, 3 minutes and 7 seconds show "03
			// 07".
			winTimeLabel.text = string.Format ("{0:00} {1:00}", SingletonBehaviour<Timer>.Instance.displayMinutes, SingletonBehaviour<Timer>.Instance.displaySeconds);
			// The kills shown are the sum of every wave's amount, not a separately counted tally.
			winKillsLabel.text = SingletonBehaviour<OverMind>.Instance.waveAmounts.Sum ().ToString ();
			winHeadshotsLabel.text = SingletonBehaviour<GlobalPlayerController>.Instance.headShots.ToString ();

			winPanel.SetActive (true);
		}
		else
		{
			gameOverPanel.SetActive (true);
		}
	}

	#region UPDATE INFO

	private void UpdateWeaponSelection ()
	{
		// Iterating a Transform visits its direct children. Each child needs "on" and "off"
		// children, or FindChild returns null and the GetComponent call throws.
		foreach (Transform group in weaponGroup)
		{
			group.FindChild ("on").GetComponent<UISprite> ().enabled = false;
			group.FindChild ("off").GetComponent<UISprite> ().enabled = true;
		}

		// After every button is switched off, only the one named from weaponIdx is switched on,
		// for example "1Button" for index 1.
		weaponGroup.FindChild (weaponIdx + "Button").FindChild ("on").GetComponent<UISprite> ().enabled = true;
		weaponGroup.FindChild (weaponIdx + "Button").FindChild ("off").GetComponent<UISprite> ().enabled = false;
	}

	public void ShowFreeGames ()
	{
		GameObject.Find ("PHFreeGames").SendMessage ("RequestPlayHavenContent");
	}

	public void UpdateScore ()
	{
		pointsLabel.text = SingletonBehaviour<GlobalPlayerController>.Instance.score.ToString ();
	}

	public void UpdateHpBar (float value, int maxHp)
	{
		// value is a 0 to 1 fraction, and the number is rounded up: 0.415 of 100 shows 42. The bar
		// fill is clamped to 0..1.
		hpValue.text = Mathf.CeilToInt (value * maxHp).ToString ();
		hpBar.fillAmount = Mathf.Clamp01 (value);
	}

	public void Reloading (float duration)
	{
		reloadingSlider.gameObject.SetActive (true);
		// Reset first so the bar does not briefly show the previous reload's full fill before the
		// coroutine's first step.
		reloadingSlider.foreground.GetComponent<UISprite> ().fillAmount = 0.0f;

		StartCoroutine (ReloadingCoroutine (duration));
	}

	private IEnumerator ReloadingCoroutine (float duration)
	{
		var slider = reloadingSlider.foreground.GetComponent<UISprite> ();
		float time = 0;
		// Advances one fixed step per physics frame. For example, a 1.7 second reload with a 0.02
		// step takes 85 steps, after which the fill has reached 1 and the slider hides.
		while (time < duration)
		{
			time += Time.fixedDeltaTime;
			slider.fillAmount = time / duration;
			yield return new WaitForFixedUpdate ();
		}

		reloadingSlider.gameObject.SetActive (false);
	}

	public void Zoom ()
	{
		// Each call flips the state. The camera field of view switches between 25 when zoomed and
		// 60 otherwise, and the plain scope sprite is hidden while the weapon's zoom overlay is
		// shown.
		zoomEnabled = !zoomEnabled;

		if (zoomEnabled)
		{
			scopeSprite.enabled = false;
			zoomSprites [weaponIdx].enabled = true;

			Camera.main.fieldOfView = 25;
		}
		else
		{
			scopeSprite.enabled = true;
			zoomSprites [weaponIdx].enabled = false;

			Camera.main.fieldOfView = 60;
		}
	}

	public void ChangeWeapon (int weaponIdx)
	{
		// While zoomed, every overlay is cleared before the new weapon's overlay is enabled, so
		// exactly one stays visible. When not zoomed, only the index changes.
		if (zoomEnabled)
		{
			foreach (var zoom in zoomSprites)
			{
				zoom.enabled = false;
			}

			// Slot 2 maps to index 0 and slot 4 to index 2.
			this.weaponIdx = weaponIdx - 2;
			zoomSprites [this.weaponIdx].enabled = true;
		}
		else
		{
			this.weaponIdx = weaponIdx - 2;
		}
		UpdateWeaponSelection ();
	}

	public void HeadShot ()
	{
		headShotSprite.enabled = true;
		// The icon stays for 1.5 seconds of scaled game time.
		StartCoroutine (HeadShotCoroutine (1.5f));
	}

	private IEnumerator HeadShotCoroutine (float duration)
	{
		yield return new WaitForSeconds (duration);
		headShotSprite.enabled = false;
	}

	public IEnumerator FlashWhenHit ()
	{
		// The blood sprite lands at a random local point between minus half the screen size and
		// the full screen size on each axis.
		screenBlood.transform.localPosition = new Vector3 (UnityEngine.Random.Range (-bloodOffset.x, Screen.width), UnityEngine.Random.Range (-bloodOffset.y, Screen.height), 0);
		// Alpha rises as health drops: it is 1.2 minus the hp fraction, clamped. Full health gives
		// 0.2, half gives 0.7, and 0.2 or less gives 1. The float cast keeps the division from
		// truncating to an integer.
		screenBlood.color = new Color (screenBlood.color.r, screenBlood.color.g, screenBlood.color.b, Mathf.Clamp01 (-(float)SingletonBehaviour<OverMind>.Instance.playerController.hp / SingletonBehaviour<OverMind>.Instance.playerController.maxHp + 1.2f));
		screenBlood.enabled = true;

		// The flash lasts about 0.04 seconds. Because this returns an IEnumerator, it does nothing
		// unless a caller passes it to StartCoroutine.
		yield return new WaitForSeconds (0.04f);
		screenBlood.enabled = false;
	}

	#endregion
}

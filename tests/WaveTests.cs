/*
 * Plays level 1 and checks how the enemy waves run, from the first wave's label to the win panel
 * and the next level. Other tests check the enemies' own behaviour: approaching and firing, weapon
 * setup and IK, fire rate and reload timing, explosion deaths, and the health pack that bobs and
 * then vanishes. Time passes only through the harness's "wait" commands, so each timing assertion
 * follows the seconds run just before it.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class WaveTests : Play
{
    public WaveTests() { StartLevel(1); }

    [Fact]
    public void TheFirstWaveShowsItsLabelForTwoAndAHalfSeconds()
    {
        // The label is shown at once and is gone after 2.6 seconds; the first wave has two
        // enemies.
        Assert.Contains("label Wave/WaveLabel: 1", Run("show"));
        Assert.Equal(2, Enemies.Length);
        Assert.DoesNotContain("WaveLabel", Run("wait 2.6", "show"));
    }

    [Fact]
    public void EnemiesApproachStopAndFire()
    {
        // By eight seconds the enemies have stopped: over the next second their positions stay the
        // same, 10 to 15 units from the player, while their fire lowers the player's hit points
        // and the HUD follows.
        Run("wait 8");
        Vector3[] stopped = Enemies.Select(e => e.transform.position).ToArray();
        Run("wait 1");
        foreach (EnemyController enemy in Enemies)
        {
            float distance = Vector3.Distance(enemy.transform.position, Player.transform.position);
            Assert.InRange(distance, 10, 15.01f);
            Assert.Contains(enemy.transform.position, stopped);
        }
        Assert.True(Player.hp < Player.maxHp);
        Assert.Equal(Player.hp.ToString(), GUIController.Instance.hpValue.text);
    }

    [Fact]
    public void ClearingTheLastWaveWinsAndOpensTheNextLevel()
    {
        // Both waves are cleared, each after seven seconds of approach, by shooting every living
        // enemy.
        for (int wave = 0; wave < 2; wave++)
        {
            Run("wait 7");
            foreach (EnemyController enemy in Enemies)
                Shoot(enemy);
        }
        string shown = Run("wait 2", "show");
        int headShots = GlobalPlayerController.Instance.headShots;
        Assert.Contains("panels: Win", shown);
        Assert.Equal("0", Time.timeScale.ToString());
        // Four kills give 400 points, and each headshot adds another 100.
        Assert.Contains("label Win/Points: " + (400 + 100 * headShots), shown);
        Assert.Contains("label Win/Kills: 4", shown);
        Assert.Contains("label Win/Headshots: " + headShots, shown);
        Assert.Matches(new Regex(@"label Win/Time: 00 [0-5]\d"), shown);
        Assert.Equal(3, GameSettings.Instance.granades);

        Run("send GUI NextLevel");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(2, Application.loadedLevel);
        Restart();
        Assert.Contains("02level/Label", Run("send Menu Play", "show"));
    }

    [Fact]
    public void EachWaveComesAfterTheOneBeforeAndTheLastWinsOnce()
    {
        // Two kills finish the first wave and start the second; AddKill only counts, so the two
        // first-wave enemies are still alive beside the second wave's two, giving four.
        OverMind.Instance.AddKill();
        Assert.Equal(0, OverMind.Instance.currenWave);
        OverMind.Instance.AddKill();
        Assert.Equal(1, OverMind.Instance.currenWave);
        Assert.Equal(4, Enemies.Length);
        // Kills past the last wave's total must not win a second time: the level-ads placement
        // appears once and LastLevel is saved as 1.
        for (int i = 0; i < 3; i++)
            OverMind.Instance.AddKill();
        Assert.Single(Regex.Matches(All, "placement PHLevelAds"));
        Assert.Equal(1, PlayerPrefs.GetInt("LastLevel"));
    }

    [Fact]
    public void AddWeaponGivesAFullClipAndAHiddenWeaponOnTheBone()
    {
        Run("wait 0.1");
        EnemyController enemy = Enemies[0];
        // Slot 1 is the rifle and starts with 30 in the clip and 1200 in reserve, slot 2 is a
        // hidden handgun, and slot 0 has no weapon object.
        WeaponSetup.WeaponSlot rifle = enemy.weapons.slots[1], handgun = enemy.weapons.slots[2];
        Assert.Equal(1, enemy.weapons.currentSlot);
        Assert.Equal(new[] { 30, 1200 }, new[] { rifle.ammoInClip, rifle.hasAmmo });
        Assert.Equal(enemy.weapons.weaponBone, rifle.weaponTransform.parent);
        Assert.True(rifle.weaponObject.gameObject.activeSelf);
        Assert.False(handgun.weaponObject.gameObject.activeSelf);
        Assert.False(enemy.weapons.slots[0].hasWeaponObject);
        // The left hand's IK weight is 1 while the enemy holds the rifle and drops to 0 during a
        // reload.
        Assert.Equal(1, enemy.animator.GetIKPositionWeight(AvatarIKGoal.LeftHand));
        enemy.animator.SetBool("reload", true);
        Run("wait 0.02");
        Assert.Equal(0, enemy.animator.GetIKPositionWeight(AvatarIKGoal.LeftHand));
    }

    [Fact]
    public void AttacksWaitForTheRateAndReloadsForTheirTime()
    {
        Run("wait 0.1");
        EnemyController enemy = Enemies[0];
        WeaponSetup.WeaponSlot rifle = enemy.weapons.currentWeapon;
        // Two attacks in the same instant fire only once, 30 to 29; after 0.24 seconds the next
        // one fires, 28.
        enemy.TryAttack();
        enemy.TryAttack();
        Assert.Equal(29, rifle.ammoInClip);
        Assert.True(Player.hp >= Player.maxHp - 2);
        Run("wait 0.24");
        enemy.TryAttack();
        Assert.Equal(28, rifle.ammoInClip);

        enemy.TryReload();
        Assert.True(enemy.animator.GetBool("reload"));
        // During the first 1.7 seconds of the reload the clip stays at 28 and attacks fire
        // nothing; by 1.82 seconds the clip is full, and the 2 rounds used come out of reserve,
        // 1200 to 1198.
        Run("wait 1.7");
        Assert.Equal(28, rifle.ammoInClip);
        enemy.TryAttack();
        Assert.Equal(28, rifle.ammoInClip);
        Run("wait 0.12");
        Assert.Equal(new[] { 30, 1198 }, new[] { rifle.ammoInClip, rifle.hasAmmo });
        Assert.False(enemy.animator.GetBool("reload"));
    }

    [Fact]
    public void AnExplosionKillsAndDetachesEveryBodyPart()
    {
        Run("wait 0.1");
        EnemyController enemy = Enemies[0];
        // One explosion kills the enemy for 100 points, turns on the ragdoll, shows every detached
        // part and shrinks every attached part to zero scale.
        enemy.ExplosionHit(enemy.transform.position);
        Assert.True(enemy.dead);
        Assert.Equal(100, GlobalPlayerController.Instance.score);
        Assert.True(enemy.ragdoll.activeSelf);
        Assert.All(enemy.bodyPartsDetached, part => Assert.True(part.gameObject.activeSelf));
        Assert.All(enemy.bodyPartsAtached, part => Assert.Equal(Vector3.zero, part.localScale));
        // The large hit point total keeps the player alive through the 15 seconds that follow.
        Player.hp = 100000;
        Run("wait 1.6");
        Assert.True(enemy.bloodPool.isPlaying);
        Run("wait 13.5");
        // After about 15 seconds the enemy is destroyed, which makes it compare equal to null.
        Assert.True(enemy == null);
    }

    [Fact]
    public void TheHealthPackBobsAndGoesAfterTenSeconds()
    {
        // Over four seconds the pack's height stays between about 0.5 and 0.75; six seconds later,
        // ten in all, the pack is gone.
        Transform pack = Object.FindObjectOfType(typeof(HealthPack)) is HealthPack h ? h.transform : null;
        Player.hp = 100000;
        float lowest = 1, highest = 0;
        for (int i = 0; i < 40; i++)
        {
            Run("wait 0.1");
            lowest = Mathf.Min(lowest, pack.position.y);
            highest = Mathf.Max(highest, pack.position.y);
        }
        Assert.InRange(lowest, 0.5f, 0.52f);
        Assert.InRange(highest, 0.73f, 0.75f);
        Run("wait 6");
        Assert.True(pack == null);
    }
}

/*
 * Plays level 1 and checks the player's side of the game: the HUD labels, shooting and reloading,
 * switching weapons, zooming, turning by touch, throwing grenades, losing, pausing, the ad
 * requests and the high-score list. Each test starts from a fresh level, and most checks read the
 * printed log, GUI labels or game state after running timed commands.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class PlayerTests : Play
{
    /// <summary>
    /// Every test begins inside level 1 rather than on the menu.
    /// </summary>
    public PlayerTests() { StartLevel(1); }

    static GUIController Gui { get { return GUIController.Instance; } }

    /// <summary>
    /// Gives "Ammo/Clip" for the weapon button at that index, with the group found by a name such
    /// as "0Button".
    /// </summary>
    static string Labels(int button)
    {
        Transform group = Gui.weaponGroup.FindChild(button + "Button");
        return group.FindChild("Ammo").GetComponent<UILabel>().text + "/" + group.FindChild("Clip").GetComponent<UILabel>().text;
    }

    [Fact]
    public void TheHudStartsWithFullClipsAndOneGrenade()
    {
        string shown = Run("show");
        Assert.Contains("label Game/Points: 0", shown);
        // The first number is the Ammo label, which falls as shots are fired; the second is the
        // Clip label, which falls by one on each reload, as the 40 to 39 step below shows.
        Assert.Equal(new[] { "12/40", "100/3", "25/3" }, Enumerable.Range(0, 3).Select(Labels));
        Assert.Contains("label Game/Granades: 1", shown);
        Assert.Contains("0Button/on, 1Button/off, 2Button/off", shown);
    }

    [Fact]
    public void ShootingKillsTheEnemyUnderTheCrosshair()
    {
        Run("wait 7");
        EnemyController enemy = Enemies[0];
        AimAt(enemy);
        Assert.InRange(Angle(enemy), -0.2f, 0.2f);
        Run("press attack", "wait 1", "release attack");
        Assert.True(enemy.dead);
        // At least one shot has left the clip, so Ammo reads 0 to 11, while no reload has happened
        // and Clip still reads 40.
        Assert.Matches(new Regex("^([0-9]|1[01])/40$"), Labels(0));
        bool headshot = GlobalPlayerController.Instance.headShots == 1;
        // A kill scores 100 points, or 200 when it was a headshot.
        Assert.Equal(headshot ? "200" : "100", Gui.pointsLabel.text);
        Assert.True(!headshot || Gui.headShotSprite.enabled);
    }

    [Fact]
    public void AnEmptyClipReloadsFromTheAmmoLeft()
    {
        // Holding attack for 3.4 seconds empties the 12-round clip, which leaves "0/40" and the
        // Reloading indicator showing.
        Run("press attack", "wait 3.4");
        Assert.True(Active("Reloading"));
        Assert.Equal("0/40", Labels(0));
        Run("release attack", "wait 1.8");
        Assert.False(Active("Reloading"));
        // After the reload the clip is full again and one clip is used up, giving "12/39".
        Assert.Equal("12/39", Labels(0));

        // With nothing in the clip and nothing in reserve, holding attack must not start a reload.
        Player.weapons.currentWeapon.ammoInClip = Player.weapons.currentWeapon.hasAmmo = 0;
        Run("press attack", "wait 0.5");
        Assert.False(Active("Reloading"));
    }

    [Fact]
    public void AWeaponButtonSwitchesTheWeapon()
    {
        // The weapon2 control maps to button 1 and weapon slot 3, which becomes the only visible
        // weapon.
        string shown = Run("press weapon2", "show");
        Assert.Contains("0Button/off, 1Button/on, 2Button/off", shown);
        Assert.Equal(3, Player.weapons.currentSlot);
        Assert.True(Player.weapons.slots[3].weaponObject.gameObject.activeSelf);
        Assert.False(Player.weapons.slots[2].weaponObject.gameObject.activeSelf);
        Run("press attack", "wait 0.1", "release attack");
        // One shot in 0.1 seconds takes that weapon's Ammo from 100 to 99.
        Assert.Equal("99/3", Labels(1));
    }

    [Fact]
    public void AimZoomsInAndOut()
    {
        // Each aim press toggles the field of view between 25 and 60 and shows or hides the zoom
        // sprite.
        Assert.Contains("field of view 25", Run("press aim", "show"));
        Assert.True(Gui.zoomSprites[0].enabled);
        Assert.False(Gui.scopeSprite.enabled);
        Assert.Contains("field of view 60", Run("press aim", "show"));
        Assert.False(Gui.zoomSprites[0].enabled);
    }

    [Fact]
    public void TouchAndJoy2DragsTurnTheAim()
    {
        EnemyController enemy = Enemies[0];
        float before = Angle(enemy);
        // A drag of 100 pixels right and 80 up turns the aim so the angle to the enemy drops by
        // about 10 and the camera tilts downward.
        Run("touch 0 began 640 360", "touch 0 moved 740 280", "touch 0 ended 740 280");
        Assert.InRange(Angle(enemy) - before, -10.1f, -9.9f);
        Assert.True(Camera.main.transform.forward.y < -0.1f);

        before = Angle(enemy);
        // A second finger dragged 25 pixels left near the lower-left corner and then held there
        // turns the angle the other way, by 14.5 to 16.
        Run("touch 1 began 200 200", "touch 1 moved 175 200", "touch 1 stationary 175 200");
        Assert.InRange(Angle(enemy) - before, 14.5f, 16f);
    }

    [Fact]
    public void AGrenadeKillsTheEnemiesNearWhereItLands()
    {
        Run("wait 7");
        Assert.Contains("grenade arc from", Run("press granadeMode", "show"));
        Run("press attack", "release attack");
        Assert.Equal("0", Gui.granadesLabel.text);
        GranadeBehaviour granade = (GranadeBehaviour)Object.FindObjectOfType(typeof(GranadeBehaviour));
        Run("wait 1.5");
        Assert.True(granade.explosion.isPlaying);
        // The mask 1 << 8 picks colliders on layer 8; each enemy must be dead exactly when its
        // collider lies inside the blast sphere or is already disabled.
        Collider[] near = Physics.OverlapSphere(granade.transform.position, granade.radius, 1 << 8);
        Assert.All(Object.FindObjectsOfType(typeof(EnemyController)).Cast<EnemyController>(),
            enemy => Assert.Equal(near.Contains(enemy.collider) || !enemy.collider.enabled, enemy.dead));
        Assert.Contains(Object.FindObjectsOfType(typeof(EnemyController)).Cast<EnemyController>(), enemy => enemy.dead);

        // With no grenades left, a second throw creates no new grenade.
        Run("press attack", "release attack");
        Assert.Equal(0, GameSettings.Instance.granades);
        Assert.Single(Object.FindObjectsOfType(typeof(GranadeBehaviour)));
    }

    [Fact]
    public void LosingShowsTheGameOverPanelAndRestartPlaysAgain()
    {
        // Forty idle seconds let the enemies kill the player; game over freezes time and saves a
        // high score of "0".
        string shown = Run("wait 40", "show");
        Assert.True(Player.dead);
        Assert.Contains("panels: GameOver", shown);
        Assert.Contains("placement PHGameOver", shown);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("0", PlayerPrefs.GetString("HighScore"));

        Run("send GUI Restart");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(1, Application.loadedLevel);
        Assert.False(Player.dead);
        Assert.Contains("panels: Game", Run("show"));
    }

    [Fact]
    public void ADeadPlayerTakesNoMoreHits()
    {
        Player.OnDamage(500, Vector3.zero, false, false, false);
        Player.OnDamage(5, Vector3.zero, false, false, false);
        // Hit points stop where the 500-point hit left them, so the 5-point hit is ignored, and
        // the game-over placement is requested only once.
        Assert.Equal(-300, Player.hp);
        Assert.Single(Regex.Matches(All, "placement PHGameOver"));
    }

    [Fact]
    public void PauseStopsTimeAndResumeRestartsIt()
    {
        Assert.Contains("panels: Pause", Run("send GUI Pause", "show"));
        Assert.Equal(0, Time.timeScale);
        Assert.Contains("panels: Game", Run("send GUI Resume", "show"));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ResumingTheAppOrLosingRequestsPlayHavenOrAnInterstitial()
    {
        // Eight app resumes are enough for both a PlayHaven launch request and a Heyzap
        // interstitial to appear.
        string shown = Run(Enumerable.Repeat("send GameManager AppResume", 8).ToArray());
        Assert.Contains("placement PHGameLaunch", shown);
        Assert.Contains("Heyzap: show interstitial", shown);

        int start = All.Length;
        for (int i = 0; i < 8; i++)
        {
            Player.OnDamage(500, Vector3.zero, false, false, false);
            Run("send GUI Restart");
        }
        Assert.Contains("placement PHGameOver", All.Substring(start));
        Assert.Contains("Heyzap: show interstitial", All.Substring(start));
    }

    [Fact]
    public void TheBestScoresAreKeptInOrderUpToTheCap()
    {
        // With a cap of three, the scores 5, 1, 9 and 7 keep 9, 7 and 5 in descending order, drop
        // 1, and save them comma-joined.
        GameManager.Instance.savedHighScores = 3;
        foreach (int score in new[] { 5, 1, 9, 7 })
            GameManager.Instance.AddHightScore(score);
        Assert.Equal(new[] { 9, 7, 5 }, GameManager.Instance.highScore);
        Assert.Equal("9,7,5", PlayerPrefs.GetString("HighScore"));
    }
}

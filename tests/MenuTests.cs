/*
 * Drives the main menu through the Play harness and checks what the game prints. The tests cover
 * the ad requests made at start, the lock and label state of the level-select buttons, which
 * levels load, the free-games and quit actions, and how a saved level number carries across a
 * restart that keeps the same prefs file.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : Play
{
    [Fact]
    public void StartRequestsTheAdsAndTheMenuEnemiesWander()
    {
        Assert.Contains("Heyzap: start", All);
        Assert.Contains("Heyzap: fetch interstitial default", All);
        Assert.Contains("PlayHaven: content request for placement PHMainMenu", All);
        // Records each menu enemy's position so the three seconds of play below can show that
        // every enemy moved more than one unit.
        Vector3[] before = Enemies.Select(e => e.transform.position).ToArray();
        Run("wait 3");
        Assert.Equal(3, before.Length);
        Assert.All(Enemies.Zip(before, (e, p) => Vector3.Distance(e.transform.position, p)), moved => Assert.True(moved > 1));
        // Eight restarts rebuild the game on the same prefs file, and by then the log must contain
        // the interstitial being shown.
        for (int i = 0; i < 8; i++)
            Restart();
        Assert.Contains("Heyzap: show interstitial default", All);
    }

    [Fact]
    public void PlayOpensOnlyTheFirstLevelAndBackReturns()
    {
        string shown = Run("send Menu Play", "show");
        Assert.Contains("panels: LevelSelect", shown);
        Assert.Contains("01level/Label: 1", shown);
        Assert.DoesNotContain("01level/lock", shown);
        // Buttons 02level through 09level each show a lock and no number label.
        for (int i = 2; i <= 9; i++)
        {
            Assert.Contains("0" + i + "level/lock", shown);
            Assert.DoesNotContain("0" + i + "level/Label", shown);
        }
        Assert.Contains("panels: StartScreen", Run("send Menu Back", "show"));
    }

    [Fact]
    public void OnlyAnOpenLevelLoads()
    {
        Run("send Menu Play", "select 03level", "send Menu SelectLevel");
        // A locked level is ignored, so the loaded level stays 0, the menu.
        Assert.Equal(0, Application.loadedLevel);
        Run("select 01level", "send Menu SelectLevel");
        Assert.Equal(1, Application.loadedLevel);
    }

    [Fact]
    public void FreeGamesAreRequestedAndQuitEnds()
    {
        Assert.Contains("placement PHFreeGames", Run("send Menu ShowFreeGames"));
        Run("send Menu Quit");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void ASavedWinOpensTheNextLevelAfterARestart()
    {
        // With LastLevel saved as 2, levels up to 3 have labels after a restart and level 4 is
        // still locked.
        PlayerPrefs.SetInt("LastLevel", 2);
        Restart();
        string shown = Run("send Menu Play", "show");
        Assert.Contains("03level/Label", shown);
        Assert.Contains("04level/lock", shown);
    }
}

/*
 * Holds the session's coins and a high-score list kept sorted highest first, ends rounds, and
 * picks between two ad paths: a scene object's RequestPlayHavenContent handler or a Heyzap
 * interstitial. GameOver records the player's score, which sorts, trims and stores the list. It
 * then shows an ad and, after two seconds, freezes time and passes the result to GUIController.
 * Loading a level sets time running again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class GameManager : SingletonBehaviour<GameManager> {
    private int _coins;
    public GameObject coinPrefab;
    public List<int> highScore {
        get {
            return _highScore;
        }
    }

    /// <summary>
    /// The list is sorted highest first, so its first entry is the best score; an empty list gives
    /// 0.
    /// </summary>
    public int bestScore {
        get {
            return _highScore.Count > 0 ? _highScore[0] : 0;
        }
    }
    public int coins {
        get {
            return _coins;
        }
    }

    public bool inMenu;

    public bool debugMode;

    static bool objCreated = false;

    private List<int> _highScore = new List<int>();
    private List<int> _availableWeapons = new List<int>();

    public int savedHighScores = 5;

    public int selectedWeaponId = 1;
    public void Awake() {
        // The screen stays on during play.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        HeyzapAds.start(HeyzapAds.FLAG_NO_OPTIONS);
        HZInterstitialAd.fetch("default");

        if (Application.loadedLevel == 0) {
            // With integer bounds, Random.Range leaves out the maximum, so this returns 1 or 2 and
            // each ad path is taken about half the time.
            if ( Random.Range(1,3) == 1) {
                GameObject.Find("PHMainMenu").SendMessage("RequestPlayHavenContent");
            } else {
                HZInterstitialAd.show("default");
            }
        }
    }

    private void SortHightScore() {
        _highScore.Sort(delegate(int s1, int s2) {
            // Comparing s2 to s1 reverses the natural order, so scores run from highest to lowest.
            return s2.CompareTo(s1);
        });
    }

    public void AddCoins(int amount) {
        _coins += amount;
    }

    public void AddHightScore(int score) {
        _highScore.Add(score);
        if (_highScore.Count > 1)
            SortHightScore();
        SaveHighScore();
    }

    private void SaveHighScore() {
        if (_highScore.Count > 0 && savedHighScores > 0)
            PlayerPrefsX.SetIntArray("HighScore",_highScore.GetRange(0,_highScore.Count < savedHighScores ? _highScore.Count : savedHighScores).ToArray());
        // Trims the list to at most savedHighScores entries: six sorted scores with the default of
        // 5 keep the top five, and a value of 0 empties the list.
        _highScore = _highScore.GetRange(0,_highScore.Count < savedHighScores ? _highScore.Count : savedHighScores);
    }

    public bool CheckIfWeaponAvailable(int weaponId) {
        return _availableWeapons.Exists(i => i == weaponId);
    }

    public void GameOver(bool win) {
        AddHightScore(SingletonBehaviour<GlobalPlayerController>.Instance.score);
        if (win) {
            Debug.Log("LEVEl saved");
            SingletonBehaviour<GameSettings>.Instance.SaveWonLevel();
            if ( Random.Range(1,3) == 1) {
                GameObject.Find("PHLevelAds").SendMessage("RequestPlayHavenContent");
            } else {
                HZInterstitialAd.show("default");
            }
        } else {
            if ( Random.Range(1,3) == 1) {
                GameObject.Find("PHGameOver").SendMessage("RequestPlayHavenContent");
            } else {
                HZInterstitialAd.show("default");
            }
        }
        StartCoroutine(DelayedGameOver(win));
    }

    private IEnumerator DelayedGameOver(bool win) {
        yield return new WaitForSeconds(2);
        // Freezing time stops gameplay behind the result screen; OnLevelWasLoaded sets it back to
        // 1 so the next level runs.
        Time.timeScale = 0;
        SingletonBehaviour<GUIController>.Instance.GameOver(win);
    }

    void OnLevelWasLoaded() {
        Time.timeScale = 1;
    }

    public void AppResume() {
        // Makes the same coin-flip ad choice as Awake, using the PHGameLaunch object.
        if ( Random.Range(1,3) == 1) {
            GameObject.Find("PHGameLaunch").SendMessage("RequestPlayHavenContent");
        } else {
            HZInterstitialAd.show("default");
        }
    }
}

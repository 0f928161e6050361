/*
 * Holds game progress in one instance that persists across scenes: the index of the loaded scene
 * and the highest won level, which is read from and written to PlayerPrefs under the key
 * "LastLevel".
 */
using UnityEngine;

public class GameSettings : SingletonBehaviour<GameSettings> {

    public int granades = 1;
    public int currentLevel;
    public int lastWonLevel;

    private static bool objCreated = false;

    // Use this for initialization
    void Awake() {

        if (!objCreated) {
            instance = this;
            // Makes the object not be destroyed automatically when loading a new scene.
            DontDestroyOnLoad(instance);
            objCreated = true;
        }
        else {
            DestroyImmediate(gameObject);
        }

        lastWonLevel = PlayerPrefs.GetInt("LastLevel");
    }

    public void SaveWonLevel() {
        // Advances one step at most and stops at 9: with lastWonLevel 3, winning level 4 stores 4.
        if (currentLevel > lastWonLevel) {
            if (lastWonLevel < 9) {
                lastWonLevel++;
                PlayerPrefs.SetInt("LastLevel", lastWonLevel);
            }
        }
    }

    void OnLevelWasLoaded() {
        currentLevel = Application.loadedLevel;
    }

}

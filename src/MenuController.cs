/*
 * Drives the start screen and the level-select screen. Play refreshes each level button's lock
 * state and shows level select, Back returns to the start screen, and SelectLevel loads the chosen
 * level if it is unlocked. A level is open if its number is at most one past
 * GameSettings.Instance.lastWonLevel.
 */
using UnityEngine;

public class MenuController : MonoBehaviour {

    public GameObject levelSelect;
    public GameObject startScreen;

    /// <summary>
    /// Starts the level of the selected button, if it is unlocked
    /// </summary>
    public void SelectLevel() {
        // get the button number
        GameObject button = UICamera.selectedObject;
        int number = 0;

        Transform levels = levelSelect.transform.FindChild("level select");

        for (int i = 1; i <= levels.childCount; i++) {
            // Children are named with a two-digit number followed by "level", so 1 finds "01level"
            // and 12 finds "12level". The selected button's name is matched against these names.
            Transform curLevel = levels.FindChild((i < 10 ? "0" : "") + i + "level");

            if (curLevel.name == button.name) {
                number = i;
            }
        }


        // If no child matches, number stays 0 and scene 0 is loaded.
        if (number <= GameSettings.Instance.lastWonLevel + 1) {
            Application.LoadLevel(number);
        }
    }

    private void PrepareLevelSelection() {

        Transform levels = levelSelect.transform.FindChild("level select");

        for (int i = 1; i <= levels.childCount; i++) {
            Transform curLevel =  levels.FindChild((i < 10 ? "0" : "") + i + "level");

            if(GameSettings.Instance.lastWonLevel + 1 >= i) {
                curLevel.FindChild("lock").gameObject.SetActive(false);
                curLevel.FindChild("Label").gameObject.SetActive(true);
            }
            else {
                curLevel.FindChild("lock").gameObject.SetActive(true);
                curLevel.FindChild("Label").gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// From the level selection to the start screen
    /// </summary>
    public void Back() {
        levelSelect.SetActive(false);
        startScreen.SetActive(true);
    }

    public void Play() {
        PrepareLevelSelection();
        levelSelect.SetActive(true);
        startScreen.SetActive(false);
    }

    public void ShowFreeGames() {
        GameObject.Find("PHFreeGames").SendMessage("RequestPlayHavenContent");
    }

    public void Quit() {
        Application.Quit();
    }
}

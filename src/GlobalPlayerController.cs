/*
 * Holds the player's score and headshots; AddScore adds points and then refreshes the HUD's score.
 */
using UnityEngine;

public class GlobalPlayerController : SingletonBehaviour<GlobalPlayerController> {

    public int score;
    public int headShots;

    public void AddScore(int points) {
        score += points;
        GUIController.Instance.UpdateScore();
    }
}

using System.Linq;
using UnityEngine;

/// <summary>
/// Runs a level's waves: each wave's enemies spawn when the one before is cleared, and clearing the last wins.
/// </summary>
public class OverMind : SingletonBehaviour<OverMind> {

    public PlayerController playerController;
    public Transform playerPosition;
    public GameObject enemyPrefab;
    public Transform[] spawnPoints;
    /// <summary>
    /// The floor; enemies wander inside its bounds.
    /// </summary>
    public Collider map;
    public int[] waveAmounts;
    public int currenWave;

    private int kills;

    void Awake() {
        // Set here because GUIController.Start reads the field directly.
        instance = this;
    }

    void Start() {
        // The menu's enemies are part of its scene; waves belong to the levels.
        if (!GameManager.Instance.inMenu)
            SpawnWave();
    }

    void SpawnWave() {
        for (int i = 0; i < waveAmounts[currenWave]; i++) {
            Transform spawnPoint = spawnPoints[i % spawnPoints.Length];
            Instantiate(enemyPrefab, spawnPoint.position, spawnPoint.rotation);
        }
        GUIController.Instance.ShowWaveLabel();
    }

    public void AddKill() {
        kills++;

        // Waves are cleared in order, so the current one is cleared when the kills reach the enemies of every wave up to
        // it; the count passes that mark once, so the win comes once.
        if (kills != waveAmounts.Take(currenWave + 1).Sum())
            return;

        if (currenWave + 1 < waveAmounts.Length) {
            currenWave++;
            SpawnWave();
        }
        else {
            GameManager.Instance.GameOver(true);
        }
    }

    public Vector3 RandomPointOnMap() {
        Bounds bounds = map.bounds;
        return new Vector3(Random.Range(bounds.min.x, bounds.max.x), bounds.max.y, Random.Range(bounds.min.z, bounds.max.z));
    }
}

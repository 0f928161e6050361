using UnityEngine;

public class Timer : SingletonBehaviour<Timer> {


    public float guiTime;
    private int roundedSeconds;
    public int displaySeconds;
    public int displayMinutes;

	// Use this for initialization
	void Start () {
        guiTime = 0f;
	}
	
	// Update is called once per frame
	void Update () {

        guiTime += Time.deltaTime;

        // The cast truncates first, so whole seconds only, e.g. 125.7 gives 125, shown as 2 min 5
        // s.
        roundedSeconds = Mathf.CeilToInt((int)guiTime);

        displaySeconds = roundedSeconds % 60;
        displayMinutes = roundedSeconds / 60;

	}
}

using UnityEngine;

/// <summary>
/// Camera-drag area: the first finger that begins in the left 70% of the screen is tracked, and its
/// position is in raw screen pixels.
/// </summary>
public class Joystick : SingletonBehaviour<Joystick> {

    private int fingerId = -1; // Finger last used for this joystick
    public Vector2 position;
    public bool rotating = false;
    public Vector2 startPosition = Vector2.zero;

    void Awake() {
        fingerId = -1;
    }

	// Use this for initialization
	void Start () {
        fingerId = -1;
	}
	
	// Update is called once per frame
	void Update () {
        foreach (Touch touch in Input.touches) {
            // Latch the finger if this is a new touch
            if (fingerId == -1 && touch.phase == TouchPhase.Began) {
                // Touches that begin in the right 30% are left for other controls.
                if (touch.position.x > Screen.width * 0.7f) {
                    continue;
                }
                else {
                    startPosition = touch.position;
                    fingerId = touch.fingerId;
                    rotating = true;

                    OverMind.Instance.playerController.SavePosition();
                }
            }

            if (fingerId == touch.fingerId) {
                position = touch.position;
                rotating = true;
            }
            

            // Released after the position update, so the final position of the finger is kept.
            if (fingerId == touch.fingerId) {
                // Check if finger is lifted
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
                    fingerId = -1;
                    rotating = false;
                }
            }
        }
	}
}

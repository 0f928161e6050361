using UnityEngine;

/// <summary>
/// Either a fixed on-screen joystick or a touch pad, chosen by touchPad; position holds the output,
/// roughly [-1, 1] on each axis.
/// </summary>
[RequireComponent (typeof(GUITexture))]

public class Joy2 : MonoBehaviour {

    /// <summary>
    /// Shared by all instances so each joystick can tell the others which finger it has taken.
    /// </summary>
    private static Joy2 [] joysticks;					// A static collection of all joysticks
	private static bool enumeratedJoysticks = false;
	private static float tapTimeDelta = 0.3f;			// Time allowed between taps
	public bool touchPad = false;						// Is this a TouchPad?
	public Rect touchZone;
	public Vector2 deadZone = Vector2.zero;				// Control when position is output
	public bool normalize = false;						// Normalize output after the dead-zone?
	public Vector2 position;							// [-1, 1] in x,y
	private int tapCount;                               // Current tap count
	private bool firstTouch;							// Did a new touch start this frame?

	public int lastFingerId = -1;						// Finger last used for this joystick
	private float tapTimeWindow;						// How much time there is left for a tap to occur
	private Vector2 fingerDownPos;
	private float fingerDownTime;
	private float firstDeltaTime = 0.5f;

	private GUITexture gui;							// Joystick graphic
	private Rect defaultRect;							// Default position / extents of the joystick graphic
	private Vector2 guiTouchOffset;						// Offset to apply to touch input
	private Vector2 guiCenter;							// Center of joystick

	private Boundary guiBoundary = new Boundary();		// Joystick graphic bounds
	
	public Vector2 startPosition = Vector2.zero;
	private GUITexture parentGUI; // parent GUI instance
	private Rect defaultParentRect; // Parent GUI default value

	void Start() {
        gui = GetComponent<GUITexture>();
        // The parent must have a GUITexture; it is the hit area for a joystick and is moved under
        // the finger on touch.
        parentGUI = transform.parent.GetComponent<GUITexture>();


		// The parent hit area covers the left third of the screen, full height.
		parentGUI.pixelInset = new Rect(0f, 0f, Screen.width / 3, Screen.height);
     

        gui.color = new Color(gui.color.r, gui.color.g, gui.color.b, 0.0f);
        parentGUI.color = new Color(gui.color.r, gui.color.g, gui.color.b, 0.0f);

		// Cache the default values
        defaultRect = gui.pixelInset;
        defaultParentRect = parentGUI.pixelInset;
        // Set the GUI to be at the point of this transform
    	defaultRect.x += transform.position.x * Screen.width;
		defaultRect.y += transform.position.y * Screen.height;
		
		// Zeroed so the transform no longer shifts the GUITexture once the offset is in the pixel
		// inset.
		transform.position = new Vector2(0f, 0f);
	
		if (touchPad) {
			// If a texture has been assigned, then use the rect ferom the gui as our touchZone
			if (gui.texture)
                touchZone = defaultRect;
		}
		else {
			// This is an offset for touch input to match with the top left
			// corner of the GUI
			guiTouchOffset.x = defaultRect.width * 0.5f;
			// Half the graphic size, e.g. a 100x100 rect gives (50, 50); touches are shifted by
			// this to centre the graphic on the finger.
			guiTouchOffset.y = defaultRect.height * 0.5f;
			
			// Cache the center of the GUI, since it doesn't change
			guiCenter.x = defaultRect.x + guiTouchOffset.x;
			guiCenter.y = defaultRect.y + guiTouchOffset.y;
			
			// Let's build the GUI boundary
			guiBoundary.min.x = defaultRect.x - guiTouchOffset.x;
			guiBoundary.max.x = defaultRect.x + guiTouchOffset.x;
			guiBoundary.min.y = defaultRect.y - guiTouchOffset.y;
			guiBoundary.max.y = defaultRect.y + guiTouchOffset.y;
		}
    }
	
	/// <summary>
	/// Unity does not call this itself; clearing the flag makes the next Update collect the
	/// joysticks again.
	/// </summary>
	void Disable() {
		enabled = false;
		enumeratedJoysticks = false;
        ResetJoystick();
	}
	
	/// <summary>
	/// Releases the finger and hides the graphic; a touch pad keeps a faint 0.025 alpha.
	/// </summary>
	public void ResetJoystick() {
        parentGUI.pixelInset = defaultParentRect;
        lastFingerId = -1;
        position = Vector2.zero;
		fingerDownPos = Vector2.zero;

		if (touchPad) {
          gui.color = new Color(gui.color.r, gui.color.g, gui.color.b, 0.025f);
        } else {
          gui.color = new Color(gui.color.r, gui.color.g, gui.color.b, 0.0f);
          parentGUI.color = new Color(gui.color.r, gui.color.g, gui.color.b, 0.0f);
        }
	}

	bool IsFingerDown() {
		return (lastFingerId != -1);
	}
	
	/// <summary>
	/// Called by other joysticks so that one finger drives only one control.
	/// </summary>
	void LatchedFinger(int fingerId) {
		// If another joystick has latched this finger, then we must release it
		if (lastFingerId == fingerId)
			ResetJoystick();
	}
	
	void Update() {
		// Collected once, so joysticks created later get no latch messages until the flag is
		// cleared.
		if (!enumeratedJoysticks) {
			// Collect all joysticks in the game, so we can relay finger latching messages
            joysticks = FindObjectsOfType(typeof(Joy2)) as Joy2[];
			enumeratedJoysticks = true;
		}
		
		int count = Input.touchCount;

		firstTouch = false;

		// Adjust the tap time window while it still available
		if (tapTimeWindow > 0)
			tapTimeWindow -= Time.deltaTime;
		else
			tapCount = 0;
		
		// With no touches the joystick is released every frame.
		if ( count == 0 )
			ResetJoystick();
		else
		{
			for(int i = 0;i < count; i++)
			{
				Touch touch = Input.GetTouch(i);
				// Lower-left corner that centres the graphic on the touch.
				Vector2 guiTouchPos = touch.position - guiTouchOffset;
				
				bool shouldLatchFinger = false;
				if (touchPad) {
					if (touchZone.Contains(touch.position))
						shouldLatchFinger = true;
				}
				else if (parentGUI.HitTest(touch.position))
					shouldLatchFinger = true;

				// Latch the finger if this is a new touch
				if (touch.phase == TouchPhase.Began && (shouldLatchFinger)) {
					firstTouch = true;

                    // On a new touch the base jumps under the finger, so movement is measured from
                    // where the finger went down.
                    parentGUI.pixelInset = new Rect(guiTouchPos.x, guiTouchPos.y,
  gui.pixelInset.width, gui.pixelInset.height);

                    guiCenter.x = guiTouchPos.x + guiTouchOffset.x;
                    guiCenter.y = guiTouchPos.y + guiTouchOffset.y;

                    // E.g. half size 50 and a touch at (300, 200): corner (250, 150), and the knob
                    // corner is clamped to [200, 300] x [100, 200].
                    guiBoundary.min.x = guiTouchPos.x - guiTouchOffset.x;
                    guiBoundary.max.x = guiTouchPos.x + guiTouchOffset.x;
                    guiBoundary.min.y = guiTouchPos.y - guiTouchOffset.y;
                    guiBoundary.max.y = guiTouchPos.y + guiTouchOffset.y;



					gui.color = new Color(gui.color.r, gui.color.g, gui.color.b, 0.5f);
					parentGUI.color = new Color(gui.color.r, gui.color.g, gui.color.b, 0.3f);
				}
				

				if (shouldLatchFinger) {
					// Any other finger inside the zone takes over, not only one that has just
					// begun, and counts as a tap.
					if (lastFingerId == -1 || lastFingerId != touch.fingerId) {
						if (touchPad) {
							gui.color = new Color(gui.color.r, gui.color.g, gui.color.b, 0.15f);
							
							lastFingerId = touch.fingerId;
							fingerDownPos = touch.position;
							fingerDownTime = Time.time;
						}
						
						lastFingerId = touch.fingerId;

					    
						// Taps within 0.3 s of the first add to the count; after that the window
						// ends and the count resets.
						if (tapTimeWindow > 0)
							tapCount++;
						else {
							tapCount = 1;
							tapTimeWindow = tapTimeDelta;
						}
						
						foreach (Joy2 j in joysticks)
							if (j != this)
								j.LatchedFinger(touch.fingerId);
					}					

				}
				
				if (lastFingerId == touch.fingerId) {
					// Override the tap count with what the iPhone SDK reports if it is greater
					// This is a workaround, since the iPhone SDK does not currently track taps
					// for multiple touches
					if (touch.tapCount > tapCount)
						tapCount = touch.tapCount;
					
					if (touchPad) {
						// For a touchpad, let's just set the position directly based on distance from initial touchdown
						position.x = Mathf.Clamp((touch.position.x - fingerDownPos.x) / (touchZone.width / 2), -1, 1);
						position.y = Mathf.Clamp((touch.position.y - fingerDownPos.y) / (touchZone.height / 2), -1, 1);
					}
					else {
						// Change the location of the joystick graphic to match where the touch is
						gui.pixelInset = new Rect(Mathf.Clamp(guiTouchPos.x, guiBoundary.min.x, guiBoundary.max.x),
                                                  Mathf.Clamp(guiTouchPos.y, guiBoundary.min.y, guiBoundary.max.y),
												  gui.pixelInset.width, gui.pixelInset.height);
					}


					// Released after this frame's position is set, so the last movement is still
					// applied.
					if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled ) {
						ResetJoystick();
					}
				}
			}
		}
		
		if (!touchPad) {
			// Compute the position
			if (lastFingerId != -1) {
				// Offset from the center of the joystick, to find joystick-relative input position
				position.x = (gui.pixelInset.x + guiTouchOffset.x - guiCenter.x) / guiTouchOffset.x;
				position.y = (gui.pixelInset.y + guiTouchOffset.y - guiCenter.y) / guiTouchOffset.y;
			} else {
				position.x = 0.0f;
				position.y = 0.0f;
			}
		}

		// Adjust for dead zone	
		float absoluteX = Mathf.Abs(position.x);
		float absoluteY = Mathf.Abs(position.y);
		
		// With normalize, deadZone must be below 1; e.g. dead zone 0.2 and |x| 0.6 give
		// (0.6-0.2)/0.8 = 0.5.
		if (absoluteX < deadZone.x) {
			// Report the joystick as being at the center if it is within the dead zone
			position.x = 0f;
		}
		else if (normalize)
			// Rescale the output after taking the dead zone into account
			position.x = Mathf.Sign(position.x) * (absoluteX - deadZone.x) / (1 - deadZone.x);

		if (absoluteY < deadZone.y) {
			// Report the joystick as being at the center if it is within the dead zone
			position.y = 0f;
		}
		else if (normalize)
			// Rescale the output after taking the dead zone into account
			position.y = Mathf.Sign(position.y) * (absoluteY - deadZone.y) / (1 - deadZone.y);

		// startPosition is stored after the dead-zone adjustment.
		if (firstTouch) {
			startPosition = position;
			OverMind.Instance.playerController.SavePosition();
		}
	}
}

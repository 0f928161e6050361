/*
 * Draws a predicted grenade arc as a line. While the component is enabled, each physics step moves
 * a point from the player's weapon under gravity and passes the points to sightLine. Enabling or
 * disabling the component shows or hides the line, and it starts disabled.
 */
using UnityEngine;

public class GranadePath : SingletonBehaviour<GranadePath> {

    public int segmentCount = 10;
    public float segmentScale = 0.1f;
    public LineRenderer sightLine;
    public float baseFireStrength = 90;
    public float fireStrength = 50;
    public Transform padPosition;


    private Collider _hitObject;
    public Collider hitObject {
        get { return _hitObject; }
    }


    void Awake() {
        enabled = false;
        sightLine.enabled = false;
    }

    void Start() {

    }

    void FixedUpdate() {
        simulatePath();
    }

    void simulatePath() {

        Vector3[] segments = new Vector3[segmentCount];

        segments[0] = OverMind.Instance.playerController.weapon.position + OverMind.Instance.playerController.weapon.right * 0.3f;

        // The launch direction is the weapon's forward vector tilted up by half a unit, scaled by
        // fireStrength.
        Vector3 segVelocity = (OverMind.Instance.playerController.weapon.forward + Vector3.up * 0.5f) * fireStrength * 5 * Time.fixedDeltaTime;


        _hitObject = null;
        for (int i = 1; i < segmentCount; i++) {
            // The time step is set so each segment is about segmentScale long; zero velocity gives
            // zero time and avoids dividing by zero.
            float segTime = segVelocity.sqrMagnitude != 0 ? segmentScale / segVelocity.magnitude : 0;

            segVelocity = segVelocity + Physics.gravity * segTime;

            segments[i] = segments[i - 1] + segVelocity * segTime;
        }


        Color c = Color.red;
        Color c2 = c;
        c.a = 0.2f;
        c2.a = 0.8f;
        sightLine.SetColors(c, c2);

        sightLine.SetVertexCount(segmentCount);

        for (int i = 0; i < segmentCount; i++) {
            sightLine.SetPosition(i, segments[i]);
        }

    }

    void OnEnable() {
        sightLine.enabled = true;
    }

    void OnDisable() {
        sightLine.enabled = false;
    }

}

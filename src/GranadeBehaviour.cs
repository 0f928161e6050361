/*
 * A thrown grenade that spins in flight. On its first trigger contact with anything but the
 * player, it hits nearby enemies, plays its effects, hides its mesh and removes itself 2.5 seconds
 * later.
 */
using UnityEngine;

public class GranadeBehaviour : MonoBehaviour {

    public ParticleSystem explosion;
    public AudioSource explosionSound;
    public float radius = 10f;

    private bool exploaded = false;

    void Update() {
        transform.localRotation *= Quaternion.Euler(180 * Time.deltaTime, 0, 0);
    }

    void Explode() {

        exploaded = true;

        // The mask 1 << 8 limits the search to layer 8, and only colliders there tagged "Enemy"
        // are hit.
        Collider[] colliders = Physics.OverlapSphere(transform.position, radius, 1 << 8);

        foreach (Collider nearbyObject in colliders) {
            if (nearbyObject.tag == "Enemy") {
                nearbyObject.GetComponent<BaseCharacterController>().ExplosionHit(transform.position);
            }
        }
    }

    void OnTriggerEnter(Collider other) {

        if(other.tag == "Player") {
            return;
        }

        if (exploaded) {
            return;
        }

        Explode();

        // hit the exposion SFX and visual effec
        explosion.Play();
        explosionSound.Play();
        renderer.enabled = false;

        Invoke("DelayedDestroy", 2.5f);

    }

    void DelayedDestroy() {
        Destroy(gameObject);
    }
}

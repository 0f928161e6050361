/*
 * A pickup that spins about the vertical axis, bobs up to a quarter unit above its starting
 * height, and destroys itself after 10 seconds.
 */
using UnityEngine;

public class HealthPack : MonoBehaviour {

    private float rootY = 1;

    private void Start() {
        Invoke("DestroyMe", 10);
        rootY = transform.position.y;
    }

    private void Update() {
        transform.rotation *= Quaternion.Euler(0, 20 * Time.deltaTime, 0);
        transform.position = new Vector3(transform.position.x, rootY + Mathf.Pow(Mathf.Sin(Time.time / 2 * Mathf.PI), 2)/4f, transform.position.z);
    }

    public void DestroyMe() {
        Destroy(gameObject);
    }
}

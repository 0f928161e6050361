using UnityEngine;

/// <summary>
/// A script that a scene holds once. instance may be set by the script itself; Instance finds the scene's object when
/// it is unset or destroyed, for example after a level load.
/// </summary>
public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour {

    public static T instance;

    public static T Instance {
        get {
            if (instance == null)
                instance = (T)FindObjectOfType(typeof(T));
            return instance;
        }
    }
}

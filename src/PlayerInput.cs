using UnityEngine;

public class PlayerInput : SingletonBehaviour<PlayerInput> {

    /// <summary>
    /// Set by the attack GUIButton while it is held.
    /// </summary>
    public bool attacking;
}

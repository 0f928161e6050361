using UnityEngine;

/// <summary>
/// Sits on each weapon prefab; IKManager aims the left hand at LeftHandIK.
/// </summary>
public class WeaponManager : MonoBehaviour {

    public Transform LeftHandIK;
}

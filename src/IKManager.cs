/*
 * Places the owner's left hand on the current weapon's LeftHandIK transform during the animator's
 * IK pass, with a weight chosen from the weapon's flags and the animator state. EnemyController
 * turns off useIK on death.
 */
using UnityEngine;

public class IKManager : MonoBehaviour {
    public BaseCharacterController owner;
    public bool useIK = true;

    void OnAnimatorIK() {
        if( !useIK )
            return;

        // The goal is read only when the weapon has an object, but the weights are set on every
        // pass, so without one they drop to 0.
        if( owner.weapons.currentWeapon.hasWeaponObject ) {
            owner.animator.SetIKPosition( AvatarIKGoal.LeftHand, IKGoalLeftHand().position );
            owner.animator.SetIKRotation( AvatarIKGoal.LeftHand, IKGoalLeftHand().rotation );
        }

        owner.animator.SetIKPositionWeight( AvatarIKGoal.LeftHand, CalculateIKLeftHandWeightTarget() );
        owner.animator.SetIKRotationWeight( AvatarIKGoal.LeftHand, CalculateIKLeftHandWeightTarget() );
    }

    Transform IKGoalLeftHand() {
        return owner.weapons.currentWeapon.weaponObject.LeftHandIK;
    }

    float CalculateIKLeftHandWeightTarget() {
        // Weight is 0 without a weapon object or while reloading. When aiming without the walk
        // flag, it is 1 only with the aim flag and layer 0 not in transition; otherwise the walk
        // flag alone gives 1.
        if( !owner.weapons.currentWeapon.hasWeaponObject || owner.animator.GetBool( "reload" ) ) {
            return 0;
        }
        else if( owner.animator.GetBool( "aiming" ) && !owner.weapons.currentWeapon.flags.useLeftHandIKOnWalk ) {
            if( owner.weapons.currentWeapon.flags.useLeftHandIKOnAim ) {
                if( !owner.animator.IsInTransition( 0 ) )
                    return 1;
                else
                    return 0;
            }
            else
                return 0;
        } else if( owner.weapons.currentWeapon.flags.useLeftHandIKOnWalk )
            return 1;

        return 0;
    }
}

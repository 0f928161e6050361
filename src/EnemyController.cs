/*
 * Drives one enemy: in the menu it wanders between random map points. In play it first walks to a
 * spot ahead of the player, then chases the player, and within firingDistance it stops, aims and
 * attacks. Update sets the waypoint, the attack flags and navigation each frame, LateUpdate turns
 * the body toward the waypoint while attacking, and UpdateAnimator passes those flags to the
 * animator. Damage is registered as OnDamage in Awake; when hp reaches zero, LethalDamage switches
 * off navigation, animation and collision, swaps in the ragdoll with detached body parts, and
 * schedules the blood pool and DelayedDeath by name.
 */
using UnityEngine;

public class EnemyController : AiController {
    public bool attacking;
    public bool aiming;
    public ParticleSystem headshotParticle, bloodParticle, bloodPool;
    /// <summary>
    /// Stopping distance read from the agent in Awake, restored whenever the player is outside
    /// firing range.
    /// </summary>
    float defaultStoppingDistance;
    /// <summary>
    /// Player distance at which the enemy halts and shoots; it also becomes the agent's stopping
    /// distance while the player is in range.
    /// </summary>
    public float firingDistance = 15;
    Vector3 rotateDirectionTarget;

    /// <summary>
    /// True only when the current weapon supports aiming and Update has set aiming for this frame.
    /// </summary>
    public bool isAiming { get { return weapons.canAim && aiming; } }
    /// <summary>
    /// Reload is wanted only with an empty clip and no attack in progress, so a reload does not
    /// start in the middle of an attack.
    /// </summary>
    public bool reloadCondition { get { return weapons.clipEmpty && !weapons.isAttacking; } }

    public Transform[] bodyPartsDetached, bodyPartsAtached;
    public AudioSource deathSound;

    /// <summary>
    /// Each row lists indices into both bodyPartsAtached and bodyPartsDetached, so both arrays need
    /// at least six entries. Row 0 detaches only part 0.
    /// </summary>
    int[][] dismemberSetups = new int[][] {
        new int[] { 0 },
        new int[] { 0, 1, 4, 5 },
        new int[] { 4 , 5 },
        new int[] { 4 },
        new int[] { 5 },
        new int[] { 2, 3 },
        new int[] { 2 },
        new int[] { 3 },
        new int[] { 0, 1, 2, 3, 4, 5 }
    };

    void Awake() {
        base.Awake();
        aiType = AiTypes.enemy;
        defaultStoppingDistance = meshAgent.stoppingDistance;
        // Routes hits delivered through OnDamage to Damage below.
        OnDamage = Damage;
    }

    void Start() {
        AddWeapon( 0, Weapons.WeaponSlots.MELEE, 1 );
        AddWeapon( 1, Weapons.WeaponSlots.RIFLE, 2 );
        AddWeapon( 2, Weapons.WeaponSlots.HANDGUN, 1 );
        weapons.currentSlot = TryToSelectSlot( 1 );

        if( GameManager.Instance.inMenu )
            currentWaypoint = overMind.RandomPointOnMap();
        else
            currentWaypoint = overMind.playerPosition.position + overMind.playerPosition.forward * Random.Range( 10, 14 ) + overMind.playerPosition.right * Random.Range( -3f, 3f );

        // Integer Random.Range(-5, 1) yields -5 to 0, so the default 15 becomes a value from 10 to
        // 15.
        firingDistance += Random.Range(-5, 1);
    }

	void Update () {
        if( dead )
            return;

        if( GameManager.Instance.inMenu ) {
            meshAgent.speed = velocityMultipler;
            meshAgent.destination = currentWaypoint;
            // Within 4 units of the wander point a new random point is chosen, so menu enemies
            // keep roaming.
            if( Vector3.Distance( _transform.position, currentWaypoint ) < 4 )
                currentWaypoint = overMind.RandomPointOnMap();

            if( weapons.lastSlot != weapons.currentSlot )
                UpdateSelectedWeapon();
        }
        else {
            // Reaching the opening waypoint turns on combatMode; from then on the waypoint follows
            // the player every frame.
            if( !combatMode && Vector3.Distance( _transform.position, currentWaypoint ) < 4 ) {
                combatMode = true;
                currentWaypoint = overMind.playerPosition.position;
            }
            else if( combatMode )
                currentWaypoint = overMind.playerPosition.position;

            // In range, the agent stops and attacking is true, so the movement block below is
            // skipped; out of range, the flags reset and the enemy runs toward the waypoint.
            if( Vector3.Distance( overMind.playerPosition.position, _transform.position ) <= firingDistance ) {
                currentWaypoint = overMind.playerPosition.position;
                combatMode = true;
                meshAgent.stoppingDistance = firingDistance;
                attacking = true;
                aiming = true;
                meshAgent.Stop();
                currentMotionState = MotionStates.waiting;
            }
            else {
                meshAgent.stoppingDistance = defaultStoppingDistance;
                attacking = false;
                aiming = false;
                currentMotionState = MotionStates.running;
            }

            if( weapons.lastSlot != weapons.currentSlot )
                UpdateSelectedWeapon();

            if( currentMotionState != MotionStates.idle && !attacking ) {
                meshAgent.speed = velocityMultipler;
                meshAgent.destination = currentWaypoint;
            }

            if( attacking )
                TryAttack();

            if( reloadCondition )
                TryReload();
        }

        UpdateAnimator();
	}

    void LateUpdate() {
        if( attacking ) {
            // While attacking, the waypoint equals the player position; zeroing y limits the
            // rotation to a turn around the vertical axis.
            rotateDirectionTarget = (currentWaypoint - _transform.position);
            rotateDirectionTarget.y = 0;
            _transform.rotation = Quaternion.LookRotation( rotateDirectionTarget, Vector3.up );
        }
    }
    
    void UpdateAnimator() {
        if( aiming ) {
            // h and v are damped toward 0 while aiming and toward 1 otherwise over 0.15 seconds,
            // so the blend eases instead of snapping.
            animator.SetFloat( "h", 0, 0.15f, Time.deltaTime );
            animator.SetFloat( "v", 0, 0.15f, Time.deltaTime );
        }
        else {
            animator.SetFloat( "h", 1, 0.15f, Time.deltaTime );
            animator.SetFloat( "v", 1, 0.15f, Time.deltaTime );
        }

        animator.SetBool( "aiming", isAiming );
        // Aiming uses the weapon's directional movement set, otherwise its base set.
        animator.SetFloat( "MotionType_Move", isAiming? weapons.currentWeaponMotionData.movementDirectional : weapons.currentWeaponMotionData.movementBase );
        animator.SetFloat( "MotionType_Attack", weapons.currentWeaponMotionData.attack );
        animator.SetFloat( "MotionType_Reload", weapons.currentWeaponMotionData.reload );

        animator.SetFloat( "MovementSpeed", animatorSpeed, 0.35f, Time.deltaTime );
    }

    void Damage( int amount, Vector3 hitPoint, bool headshot, bool damageByPlayer, bool explosion ) {
        // The dead check stops hits on a corpse from adding score or replaying death effects.
        if( !dead ) {
            hp -= amount;

            // Blood sprays at the hit point only for plain hits; headshots and explosions skip it
            // even when they are not lethal.
            if( !headshot && !explosion ) {
                bloodParticle.transform.position = hitPoint;
                bloodParticle.Play();
            }    

            if( hp <= 0 ) {
                // A killing headshot scores 200, any other kill 100.
                if( headshot )
                    GlobalPlayerController.Instance.AddScore( 200 );
                else
                    GlobalPlayerController.Instance.AddScore( 100 );

                LethalDamage( headshot, explosion, hitPoint );
            }
        }
    }

    void LethalDamage( bool headshot, bool explosion, Vector3 explosionPosition ) {
        OverMind.Instance.AddKill();

        if( headshot ) {
            GlobalPlayerController.Instance.headShots++;
            headshotParticle.Play();
        }       
        else
            deathSound.Play();

        // Setting dead makes Update and Damage ignore this enemy; the agent, animator, collider
        // and character object are switched off before Dismember runs and the ragdoll is
        // activated.
        dead = true;
        ikManager.useIK = false;
        meshAgent.Stop();
        meshAgent.enabled = false;
        animator.SetBool( "attack", false );
        animator.SetBool( "reload", false );
        character.SetActive( false );
        collider.enabled = false;
        animator.enabled = false;
        Dismember( headshot, explosion, explosionPosition );
        ragdoll.SetActive( true );
        // Invoke calls methods by name: the blood pool starts after 1.5 seconds and DelayedDeath
        // runs after 15.
        Invoke( "SpawnBloodPool", 1.5f );
        Invoke( "DelayedDeath", 15f );
    }

    void Dismember( bool headShot, bool explosion, Vector3 explosionPosition ) {
        // Integer Random.Range excludes its maximum, so with nine rows a normal death picks rows 0
        // to 7; row 8, every part, is reached only through an explosion.
        int selectedSetup = Random.Range( 0, dismemberSetups.Length - 1 );
        if( explosion )
            selectedSetup = dismemberSetups.Length - 1;

        int[] selectedSetupArray = dismemberSetups[ selectedSetup ];

        // Each listed index hides its attached part by scaling it to zero and enables its detached
        // counterpart. If no branch below applies, the part gets a push of 400 from one unit ahead
        // of and one unit above the enemy, with radius 10.
        for( int i = 0; i < selectedSetupArray.Length; i++ ) {
            // Instanciar la parte del cuerpo
            bodyPartsAtached[ selectedSetupArray[ i ] ].localScale = Vector3.zero;
            bodyPartsDetached[ selectedSetupArray[ i ] ].gameObject.SetActive( true );

            // Añadir fuerza de bomba o fuerza del tiro en caso de cabeza
            if( explosion )
                bodyPartsDetached[ selectedSetupArray[ i ] ].rigidbody.AddExplosionForce( 1000, explosionPosition - Vector3.up * 2 , 50 );
            else if( selectedSetup == 0 && Vector3.Distance( _transform.position, SingletonBehaviour<OverMind>.Instance.playerPosition.position ) < 15 && Random.Range( 0, 2 ) == 0 ) {
                // This applies only to row 0, within 15 units of the player and on a 1 in 2 roll:
                // a force of about 1000 toward the player, applied 2 units above the enemy's
                // origin.
                bodyPartsDetached[ selectedSetupArray[ i ] ].rigidbody.AddForceAtPosition( ( SingletonBehaviour<OverMind>.Instance.playerPosition.position - _transform.position ).normalized * 1000  + Vector3.up, _transform.position + Vector3.up * 2);

            }
                
            else
                bodyPartsDetached[ selectedSetupArray[ i ] ].rigidbody.AddExplosionForce( 400, _transform.position + _transform.forward + Vector3.up * 1, 10 );

        }
    }

    /* SPAWN DE SANGRE*/
    void SpawnBloodPool() {
        // Reparenting under the ragdoll keeps the current world position; the pool is then lifted
        // 0.04 units and played.
        bloodPool.transform.parent = ragdoll.transform;
        bloodPool.transform.position += new Vector3( 0, 0.04f, 0 );
        bloodPool.Play();
    }
}

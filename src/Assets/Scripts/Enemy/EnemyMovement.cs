/*
 * Runs the enemy's behaviour as a state machine over EnemyState. TransitionToState stores the new
 * state and runs its Initialize method once, which sets the NavMeshAgent, speed, animator flags
 * and destination. Update then calls the matching Update method every frame, which watches the FOV
 * target and the distance to the destination to pick the next state. EnemyNoiseListener, animation
 * events and coroutines drive the other switches, and since CurrentState is a SyncVar, values set
 * on the server are replicated to clients.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using UnityEngine.AI;

public class EnemyMovement : NetworkBehaviour
{
    private NavMeshAgent _agent;
    private Animator _anim;
    private EnemyRagdoll _enemyRagdoll;
    private EnemyFOV _enemyFOV;
    private EnemyAttack _enemyAttack;
    private EnemyNoiseListener _noiseListener;
    
    [Header("Destination Settings")]
    [SerializeField] private float destinationPointSearchRadius;
    [SerializeField] private LayerMask destinationPointLayerMask;
    [SerializeField] private Transform target;
    
    
    [Header("Speed Settings")]
    [SerializeField] private float patrolSpeed;
    [SerializeField] private float chaseSpeed;

    /// <summary>
    /// Read by EnemyAttack to accept hits only during Attack, and by EnemyNoiseListener to filter
    /// noises by state.
    /// </summary>
    [SyncVar] public EnemyState CurrentState;
    /// <summary>
    /// Last position seen while chasing or attacking; MoveToLastKnownPosition heads here, and
    /// Attack keeps steering toward it when the target drops out of view.
    /// </summary>
    private Vector3 _lastKnownTargetPosition;
    /// <summary>
    /// Handle of the noise-wait coroutine, kept so that entering Ragdoll can stop it before it
    /// switches to InvestigateNoise.
    /// </summary>
    private Coroutine _waitBeforeInvestigatingCoroutine;

    public enum EnemyState
    {
        Idle, // Do nothing
        Patrol, // Walk around and look for player
        Chase, // Player is visible. Chase him down.
        MoveToLastKnownPosition, // Move to where the player was last seen
        WaitAfterNoise, // Hear a noise. Wait for a couple seconds
        InvestigateNoise, // Hear a noise. Move to position of noise
        Attack, // Enemy has hit player. Go to WaitAfterAttack next. If player moved, 
                // enemy goes to Patrol or Chase
        WaitAfterAttack, // Wait to give the player a chance to get away or do another attack
        Ragdoll, // Enemy is in ragdoll mode
        StandUp // Enemy is in the state of standing up
    }

    private void Awake()
    {
        _agent = GetComponent<NavMeshAgent>();
        _anim = GetComponentInChildren<Animator>();
        _enemyRagdoll = GetComponent<EnemyRagdoll>();
        _enemyFOV = GetComponent<EnemyFOV>();
        _enemyAttack = GetComponent<EnemyAttack>();
        _noiseListener = GetComponent<EnemyNoiseListener>();
    }

    private void Start()
    {
        ChangeEnemySpeed(patrolSpeed);
        TransitionToState(EnemyState.Idle);
    }

    /// <summary>
    /// Ragdoll and StandUp have empty updates, so their exits come from other components, such as
    /// EnemyAnimationEvents ending the stand-up.
    /// </summary>
    private void Update()
    {
        switch(CurrentState)
        {
            case EnemyState.Idle: UpdateIdleState();
                break;

            case EnemyState.Patrol: UpdatePatrolState();
                break;
            
            case EnemyState.Chase: UpdateChaseState();
                break;
            
            case EnemyState.MoveToLastKnownPosition: UpdateMoveToLastKnownPositionState();
                break;
            
            case EnemyState.WaitAfterNoise: UpdateWaitAfterNoiseState();
                break;
            
            case EnemyState.InvestigateNoise: UpdateInvestigateNoiseState();
                break;
            
            case EnemyState.Attack: UpdateAttackState();
                break;
            
            case EnemyState.WaitAfterAttack: UpdateWaitAfterAttackState();
                break;
            
            case EnemyState.Ragdoll: UpdateRagdollState();
                break;
            
            case EnemyState.StandUp: UpdateStandUpState();
                break;
        }
    }

    /// <summary>
    /// Public entry used by the noise listener and animation events. The state is written before
    /// its Initialize method runs, so an Initialize that transitions again keeps the later state.
    /// For example, Patrol falling back to Idle when no destination point exists leaves the enemy
    /// in Idle.
    /// </summary>
    public void TransitionToState(EnemyState newState)
    {
        CurrentState = newState;
        switch(CurrentState)
        {
            case EnemyState.Idle: InitializeIdleState();
                break;

            case EnemyState.Patrol: InitializePatrolState();
                break;
            
            case EnemyState.Chase: InitializeChaseState();
                break;
            
            case EnemyState.MoveToLastKnownPosition: InitializeMoveToLastKnownPositionState();
                break;
            
            case EnemyState.WaitAfterNoise: InitializeWaitAfterNoiseState();
                break;
            
            case EnemyState.InvestigateNoise: InitializeInvestigateNoiseState();
                break;
            
            case EnemyState.Attack: InitializeAttackState();
                break;
            
            case EnemyState.WaitAfterAttack: InitializeWaitAfterAttackState();
                break;
            
            case EnemyState.Ragdoll: InitializeRagdollState();
                break;
            
            case EnemyState.StandUp: InitializeStandUpState();
                break;
        }
    }

    #region Init States

    private void InitializeIdleState()
    {
        _agent.enabled = true;
        _anim.enabled = true;
        _anim.SetLayerWeight(1, 0f);
        _anim.SetBool("isWalking", false);
        _anim.SetBool("isStandingUp", false);
        _anim.SetBool("isAttacking", false);
        
        // Targeting its own position halts the agent without disabling it.
        _agent.SetDestination(transform.position);

        // A new wait coroutine starts on every entry into Idle, and it checks the state again when
        // it ends.
        StartCoroutine(IdleWaitInPosition());
    }
    
    private void InitializePatrolState()
    {
        ChangeEnemySpeed(patrolSpeed);
        _agent.enabled = true;
        _anim.enabled = true;
        _anim.SetLayerWeight(1, 0f);
        _anim.SetBool("isWalking", true);
        _anim.SetBool("isStandingUp", false);
        _anim.SetBool("isAttacking", false);
        
        // Re-entering Patrol from UpdatePatrolState on arrival runs this again, which is how the
        // enemy moves on to a new random point.
        ChooseNextDestination();
    }

    private void InitializeChaseState()
    {
        // The weapon collider is closed when a chase begins, so a hit window left open cannot keep
        // dealing damage while chasing.
        _enemyAttack.DisableWeaponCollider();
        
        ChangeEnemySpeed(chaseSpeed);
        _agent.enabled = true;
        _anim.enabled = true;
        _anim.SetLayerWeight(1, 0f);
        _anim.SetBool("isWalking", true);
        _anim.SetBool("isStandingUp", false);
        _anim.SetBool("isAttacking", false);
        
        // Play chase started sound
        AudioManager.Instance.PlayOneShot(FMODEvents.Instance.enemyChaseStarted, transform.position);
    }

    private void InitializeMoveToLastKnownPositionState()
    {
        ChangeEnemySpeed(chaseSpeed);
        _agent.enabled = true;
        _anim.enabled = true;
        _anim.SetLayerWeight(1, 0f);
        _anim.SetBool("isWalking", true);
        _anim.SetBool("isStandingUp", false);
        _anim.SetBool("isAttacking", false);
        
        _agent.SetDestination(_lastKnownTargetPosition);
    }

    private void InitializeWaitAfterNoiseState()
    {
        Debug.Log("Enemy is waiting after noise");

         _agent.enabled = true;
        _anim.enabled = true;
        _anim.SetLayerWeight(1, 0f);
        _anim.SetBool("isWalking", false);
        _anim.SetBool("isStandingUp", false);
        _anim.SetBool("isAttacking", false);
        
        _agent.SetDestination(transform.position);
        
        // Play noise heard sound
        AudioManager.Instance.PlayOneShot(FMODEvents.Instance.enemyNoiseHeard, transform.position);
        
        // The coroutine comes from the listener but is started on this component. This component
        // therefore owns it and can stop it in InitializeRagdollState. After
        // waitBeforeInvestigatingSoundDelay it moves the enemy to InvestigateNoise.
        _waitBeforeInvestigatingCoroutine = StartCoroutine(_noiseListener.WaitBeforeInvestigatingSound());
    }

    private void InitializeInvestigateNoiseState()
    {
        Debug.Log("Enemy is investigating sound.");
        
        _agent.enabled = true;
        _anim.enabled = true;
        _anim.SetLayerWeight(1, 0f);
        _anim.SetBool("isWalking", true);
        _anim.SetBool("isStandingUp", false);
        _anim.SetBool("isAttacking", false);
        
        _agent.SetDestination(_noiseListener.lastHeardPosition);
    }

    private void InitializeAttackState()
    {
        _agent.enabled = true;
        _anim.enabled = true;
        // The melee clip restarts from normalized time 0 on layer 1 each time Attack is entered,
        // so a repeated attack replays the full swing. Layer 1's weight is raised to 1 only here;
        // every other state sets it to 0.
        _anim.Play("enemySwingMelee", 1, 0.0f);
        _anim.SetLayerWeight(1, 1f);
        _anim.SetBool("isWalking", true);
        _anim.SetBool("isStandingUp", false);
        _anim.SetBool("isAttacking", true);
        
        // The collider stays off at the start of the swing and is reopened through
        // EnableWeaponCollider, which EnemyAnimationEvents forwards.
        _enemyAttack.DisableWeaponCollider();
    }

    private void InitializeWaitAfterAttackState()
    {
        _enemyAttack.DisableWeaponCollider();
        
        _agent.enabled = true;
        _anim.enabled = true;
        _anim.SetLayerWeight(1, 0f);
        _anim.SetBool("isWalking", true);
        _anim.SetBool("isStandingUp", false);
        _anim.SetBool("isAttacking", false);

        // Backs off 3 units against the facing direction: at (0,0,0) facing (0,0,1) the
        // destination is (0,0,-3). Reaching it within 0.5 units returns the enemy to Idle.
        Vector3 destination = transform.position - transform.forward * 3f;
        _agent.SetDestination(destination);
    }

    private void InitializeRagdollState()
    {
        // Agent and animator are both disabled, so neither moves nor poses the body during this
        // state.
        _agent.enabled = false;
        _anim.enabled = false;
        _anim.SetBool("isWalking", false);
        _anim.SetBool("isStandingUp", false);
        
        // Stopping the pending noise wait keeps it from pulling the enemy into InvestigateNoise
        // while it lies in ragdoll.
        if (_waitBeforeInvestigatingCoroutine != null)
        {
            StopCoroutine(_waitBeforeInvestigatingCoroutine);
            _waitBeforeInvestigatingCoroutine = null;
        }
    }
    
    private void InitializeStandUpState()
    {
        // A Mirror command turns the ragdoll off before the animator and agent resume. The get-up
        // clip then restarts from time 0 on the base layer.
        _enemyRagdoll.CmdDisableRagdoll();
        
        _anim.enabled = true;
        _agent.enabled = true;
        
        _anim.Play("enemyStandUpB", 0, 0f);
        
        _anim.SetBool("isStandingUp", true);
        _anim.SetBool("isWalking", false);
        
        // The stand-up ends when EnemyAnimationEvents.GetUpAnimationFinished moves the enemy to
        // Idle.
        _enemyRagdoll.StartGetUpSequence();
    }
    

    #endregion

    #region Update States

    private void UpdateIdleState()
    {
        // Idle and Patrol only start a chase for a target that is not ragdolled or dead, so a
        // downed player is not pursued from these states.
        if (_enemyFOV.closestTarget != null && !IsClosestTargetRagdollOrDead(_enemyFOV.closestTarget))
        {
            TransitionToState(EnemyState.Chase);
        }
    }

    private void UpdatePatrolState()
    {
        if (_enemyFOV.closestTarget != null && !IsClosestTargetRagdollOrDead(_enemyFOV.closestTarget))
        {
            TransitionToState(EnemyState.Chase);
        }

        if (_agent.hasPath)
        { // The enemy has a path
            if (Vector3.Distance(transform.position, _agent.destination) < .5f)
            { // If the enemy is close to its destination
                TransitionToState(EnemyState.Patrol);
            }
        }
    }

    private void UpdateChaseState()
    {
        // While a target is visible, its position is copied every frame, so the destination
        // follows the player and the last seen spot stays current.
        if (_enemyFOV.closestTarget)
        { // If there is still a players target
            _lastKnownTargetPosition = _enemyFOV.closestTarget.position;
            _agent.SetDestination(_lastKnownTargetPosition);
        }
        else
        { // There is no target
            TransitionToState(EnemyState.MoveToLastKnownPosition);
        }

        // Both checks run in one call, so a switch made above can be followed by another one here
        // in the same frame.
        if (_agent.hasPath)
        {
            // Chase uses a 2 unit radius instead of 0.5, so the attack starts once the enemy is
            // within 2 units of the player's position.
            if (Vector3.Distance(transform.position, _agent.destination) < 2f)
            { // The enemy has reached the player
                TransitionToState(EnemyState.Attack);
            }
        }
    }

    private void UpdateMoveToLastKnownPositionState()
    {
        // Here and in the noise states, any visible target triggers a chase, without the ragdoll
        // or death check used in Idle and Patrol.
        if (_enemyFOV.closestTarget != null)
        {
            TransitionToState(EnemyState.Chase);
        }

        if (_agent.hasPath)
        { // The enemy has a path
            if (Vector3.Distance(transform.position, _agent.destination) < .5f)
            { // If the enemy is close to its destination
                TransitionToState(EnemyState.Patrol);
            }
        }
    }

    private void UpdateWaitAfterNoiseState()
    {
        if (_enemyFOV.closestTarget != null)
        {
            TransitionToState(EnemyState.Chase);
        }
    }
    
    private void UpdateInvestigateNoiseState()
    {
        if (_enemyFOV.closestTarget != null)
        {
            TransitionToState(EnemyState.Chase);
        }

        if (_agent.hasPath)
        { // The enemy has a path
            if (Vector3.Distance(transform.position, _agent.destination) < .5f)
            { // If the enemy is close to its destination
                TransitionToState(EnemyState.Patrol);
            }
        }
    }

    /// <summary>
    /// The enemy keeps steering during the swing, falling back to the last seen position when no
    /// target is visible. The state is left through EnemyAnimationEvents.AttackAnimationComplete,
    /// which moves to WaitAfterAttack.
    /// </summary>
    private void UpdateAttackState()
    {
        if (_enemyFOV.closestTarget)
        { // If there is still a players target
            _lastKnownTargetPosition = _enemyFOV.closestTarget.position;
        }
        
        _agent.SetDestination(_lastKnownTargetPosition);
    }

    private void UpdateWaitAfterAttackState()
    {
        if (_agent.hasPath) // Enemy returns to Idle after WaitAfterAttack
        { // The enemy has a path
            if (Vector3.Distance(transform.position, _agent.destination) < .5f)
            { // If the enemy is close to its destination
                TransitionToState(EnemyState.Idle);
            }
        }
    }

    private void UpdateRagdollState()
    {
        
    }

    private void UpdateStandUpState()
    {
        
    }

    #endregion

    #region Helper Functions

    private IEnumerator IdleWaitInPosition()
    {
        float waitTime = Random.Range(3f, 10f);
        yield return new WaitForSeconds(waitTime);

        // The state may have changed while waiting, for example to Chase, so the switch to Patrol
        // only happens if the enemy is still idle.
        if (CurrentState == EnemyState.Idle)
        { // If the enemy is still in idle state
            TransitionToState(EnemyState.Patrol);
        }
        
    }

    private void ChooseNextDestination()
    { // Finds destination point and sets enemy destination
        // Candidate points are any colliders on destinationPointLayerMask within
        // destinationPointSearchRadius of the enemy.
        Collider[] randomDestPoints = Physics.OverlapSphere(transform.position, destinationPointSearchRadius, destinationPointLayerMask);

        // With no points found, the enemy goes to Idle, which waits 3 to 10 seconds and then tries
        // Patrol again, so the search is retried after each idle wait.
        if (randomDestPoints.Length == 0)
        { // If there are no enemy destination points in the area
            Debug.LogError("Enemy could not find any destination points within range. Going back to Idle");
            TransitionToState(EnemyState.Idle);
            return;
        }
        
        // The int overload of Random.Range excludes the maximum, so with 4 points the index is 0
        // to 3.
        Transform randomDestPointTransform = randomDestPoints[Random.Range(0, randomDestPoints.Length)].transform;
        _agent.SetDestination(randomDestPointTransform.position);
    }

    private void ChangeEnemySpeed(float newSpeed)
    {
        _agent.speed = newSpeed;
    }

    private bool IsClosestTargetRagdollOrDead(Transform closestTarget)
    {
        // The player state is looked up on the target or its parents; a target without
        // PlayerMovement counts as neither ragdolled nor dead.
        PlayerMovement playerMovement = closestTarget.GetComponentInParent<PlayerMovement>();

        if (playerMovement)
        {
            if (playerMovement.CurrentState is PlayerMovement.PlayerState.Ragdoll or PlayerMovement.PlayerState.Death)
            {
                return true;
            }
        }
        
        return false;
    }
    
    #endregion
    
    #region DEBUG FUNCTIONS

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, destinationPointSearchRadius);
    }

    #endregion
}

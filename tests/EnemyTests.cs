using System;
using System.IO;
using FMODUnity;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using State = EnemyMovement.EnemyState;

public class EnemyTests : SceneTest
{
    /// <summary>
    /// Enemies here start at the origin, facing the default +z, so points ahead of them have a
    /// positive z.
    /// </summary>
    private static readonly Vector3 Origin = new Vector3(0, 0, 0);

    [Fact]
    public void IdleWaitsThenPatrolsToAPointInRangeOrStaysIdleWithNone()
    {
        // The point at 5 is expected to be in range and the one at -40 out of range. The enemy at
        // 100 is out of range of both.
        Collider point = Scene.DestinationPoint(new Vector3(5, 0, 0));
        Scene.DestinationPoint(new Vector3(-40, 0, 0));
        EnemyMovement patroller = Scene.Enemy(Origin);
        EnemyMovement stranded = Scene.Enemy(new Vector3(100, 0, 0));
        StringWriter log = new StringWriter();
        Console.SetOut(log);

        // Run(2.9f) runs 29 frames, so Idle still holds at 2.9 s; 73 more frames bring the time to
        // 10.2 s, when the patroller should be walking.
        Run(2.9f);
        Assert.Equal(State.Idle, patroller.CurrentState);

        Run(7.3f);
        Assert.Equal(State.Patrol, patroller.CurrentState);
        Assert.Equal(point.transform.position, patroller.GetComponent<NavMeshAgent>().destination);
        Assert.Equal(State.Idle, stranded.CurrentState);
        Assert.Contains("Enemy could not find any destination points within range", log.ToString());
    }

    [Fact]
    public void EnemyChasesTheClosestVisiblePlayerAttacksNearItAndFollowsALostOneToWhereItWasSeen()
    {
        // The point at z 12 gives the enemy somewhere to patrol to once it loses the player.
        Scene.DestinationPoint(new Vector3(0, 0, 12));
        EnemyMovement enemy = Scene.Enemy(Origin);
        // The near player is about 6.3 units away and the far one 9, so the near one should be the
        // closest target.
        GameObject nearPlayer = Scene.Player(new Vector3(2, 0, 6), false);
        GameObject farPlayer = Scene.Player(new Vector3(0, 0, 9), false);

        Run(0.5f);
        Assert.Equal(State.Chase, enemy.CurrentState);
        Assert.Same(nearPlayer.transform, enemy.GetComponent<EnemyFOV>().closestTarget);
        Assert.Contains(("event:/enemyChaseStarted", Origin), RuntimeManager.playedOneShots);

        nearPlayer.GetComponent<Collider>().enabled = false;
        farPlayer.GetComponent<Collider>().enabled = false;
        Run(0.3f);
        Assert.Equal(State.MoveToLastKnownPosition, enemy.CurrentState);
        Assert.Equal(new Vector3(2, 0, 6), enemy.GetComponent<NavMeshAgent>().destination);

        Run(2f);
        Assert.Equal(State.Patrol, enemy.CurrentState);

        farPlayer.GetComponent<Collider>().enabled = true;
        // Placing the far player 5 units straight ahead, in view again, should lead from chasing
        // to an attack within 2 s.
        farPlayer.transform.position = enemy.transform.position + enemy.transform.forward * 5;
        Run(2f);
        Assert.Equal(State.Attack, enemy.CurrentState);
    }

    [Fact]
    public void EnemyDoesNotChaseAPlayerBehindAWallOutsideItsViewOrDown()
    {
        EnemyMovement enemy = Scene.Enemy(Origin);
        EnemyFOV enemyFOV = enemy.GetComponent<EnemyFOV>();
        GameObject player = Scene.Player(new Vector3(0, 0, 8), false);
        // The wall box spans z 3.75 to 4.25 on the wall layer, so the ray from the enemy to the
        // player at z 8 enters it first.
        Collider wall = Scene.Box("Wall", new Vector3(0, 0, 4), Scene.WallLayer, new Vector3(4, 2, 0.5f));

        Run(0.5f);
        Assert.Null(enemyFOV.closestTarget);

        wall.enabled = false;
        // With the wall off, a player at z -5 stands behind an enemy that faces +z, so it is out
        // of view.
        player.transform.position = new Vector3(0, 0, -5);
        Run(0.5f);
        Assert.Null(enemyFOV.closestTarget);

        player.transform.position = new Vector3(0, 0, 8);
        // A ragdolled player is still seen as the closest target, but the enemy is expected to
        // stay Idle rather than chase.
        player.GetComponent<PlayerMovement>().CurrentState = PlayerMovement.PlayerState.Ragdoll;
        Run(0.5f);
        Assert.Same(player.transform, enemyFOV.closestTarget);
        Assert.Equal(State.Idle, enemy.CurrentState);
    }

    [Fact]
    public void WeaponHitInAttackDamagesAndRagdollsThePlayerAndNothingElseDoes()
    {
        EnemyMovement enemy = Scene.Enemy(Origin);
        GameObject weapon = enemy.GetComponentInChildren<EnemyWeapon>().gameObject;
        GameObject player = Scene.Player(new Vector3(0, 0, 1.5f), false);
        PlayerHealth playerHealth = player.GetComponent<PlayerHealth>();
        PlayerMovement playerMovement = player.GetComponent<PlayerMovement>();
        Rigidbody body = player.GetComponentInChildren<Rigidbody>();
        Run(0.1f);

        // This hit comes before the Attack state and is expected to do nothing. The hit on the
        // player's root collider after the weapon is enabled should do nothing as well; the 100
        // health and the empty sound list check both.
        weapon.SendMessage("OnTriggerEnter", body.GetComponent<Collider>());
        enemy.TransitionToState(State.Attack);
        enemy.GetComponent<EnemyAttack>().EnableWeaponCollider();
        weapon.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        Assert.Equal(100, playerHealth.CurrentHealth);
        Assert.Empty(RuntimeManager.playedOneShots);

        // Only the body's collider counts. The hit should take 25 health, ragdoll the player and
        // make the body non-kinematic. Its velocity should then be (0, 0, 5): AddForce adds an
        // impulse of 5 along the enemy's +z to a body of mass 1. The weapon's collider should also
        // be turned off.
        weapon.SendMessage("OnTriggerEnter", body.GetComponent<Collider>());
        Assert.Contains(("event:/weaponHit", body.transform.position), RuntimeManager.playedOneShots);
        Assert.Equal(75, playerHealth.CurrentHealth);
        Assert.Equal(PlayerMovement.PlayerState.Ragdoll, playerMovement.CurrentState);
        Assert.False(body.isKinematic);
        Assert.Equal(new Vector3(0, 0, 5), body.velocity);
        Assert.False(weapon.GetComponent<Collider>().enabled);

        // At 25 health, the next 25-point hit leaves the player with no health, so the state
        // becomes Death instead of Ragdoll.
        playerHealth.CurrentHealth = 25;
        weapon.SendMessage("OnTriggerEnter", body.GetComponent<Collider>());
        Assert.Equal(PlayerMovement.PlayerState.Death, playerMovement.CurrentState);
    }

    [Fact]
    public void AnimationEventsDriveTheWeaponTheFootstepsAndTheStatesAfterAnAttackOrGettingUp()
    {
        EnemyMovement enemy = Scene.Enemy(Origin);
        GameObject model = enemy.GetComponentInChildren<Animator>().gameObject;
        Collider weaponCollider = enemy.GetComponentInChildren<EnemyWeapon>().GetComponent<Collider>();
        Run(0.1f);

        // The events are sent to the animator's object, as the clips would send them. The footstep
        // sound plays where the enemy stands.
        model.SendMessage("EnableWeaponCollider");
        Assert.True(weaponCollider.enabled);
        model.SendMessage("DisableWeaponCollider");
        Assert.False(weaponCollider.enabled);
        model.SendMessage("PlayFootstepSound");
        Assert.Contains(("event:/enemyFootsteps", Origin), RuntimeManager.playedOneShots);

        enemy.TransitionToState(State.Attack);
        // After an attack the enemy should back off to (0, 0, -3), 3 units behind it, and be Idle
        // again within 2 s.
        model.SendMessage("AttackAnimationComplete");
        Assert.Equal(State.WaitAfterAttack, enemy.CurrentState);
        Assert.Equal(new Vector3(0, 0, -3), enemy.GetComponent<NavMeshAgent>().destination);
        Run(2f);
        Assert.Equal(State.Idle, enemy.CurrentState);

        enemy.TransitionToState(State.StandUp);
        model.SendMessage("GetUpAnimationFinished");
        Assert.Equal(State.Idle, enemy.CurrentState);
    }

    [Fact]
    public void NoiseIsIgnoredInvestigatedAtOnceOrAfterAWaitThatAKnockDownCancels()
    {
        Scene.DestinationPoint(new Vector3(0, 0, 10));
        EnemyMovement enemy = Scene.Enemy(Origin);
        EnemyNoiseListener noiseListener = enemy.GetComponent<EnemyNoiseListener>();
        Transform noise = Scene.Create("Noise", new Vector3(4, 0, 0)).transform;
        Run(0.1f);

        // A ragdolled enemy ignores the noise but still records where it came from.
        enemy.TransitionToState(State.Ragdoll);
        noiseListener.DetectNoise(noise);
        Assert.Equal(State.Ragdoll, enemy.CurrentState);
        Assert.Equal(noise.position, noiseListener.lastHeardPosition);

        // On the way to a last known position, a noise is investigated at once. From Idle, the
        // enemy first waits and plays the noise sound.
        enemy.TransitionToState(State.MoveToLastKnownPosition);
        noiseListener.DetectNoise(noise);
        Assert.Equal(State.InvestigateNoise, enemy.CurrentState);

        enemy.TransitionToState(State.Idle);
        noiseListener.DetectNoise(noise);
        Assert.Equal(State.WaitAfterNoise, enemy.CurrentState);
        Assert.Contains(("event:/enemyNoiseHeard", Origin), RuntimeManager.playedOneShots);
        // The wait lasts about 2 s: still waiting at 1.9 s, and investigating the noise at (4, 0,
        // 0) by 2.1 s. The enemy then reaches it and patrols within 2.2 s more.
        Run(1.9f);
        Assert.Equal(State.WaitAfterNoise, enemy.CurrentState);
        Run(0.2f);
        Assert.Equal(State.InvestigateNoise, enemy.CurrentState);
        Assert.Equal(noise.position, enemy.GetComponent<NavMeshAgent>().destination);
        Run(2.2f);
        Assert.Equal(State.Patrol, enemy.CurrentState);

        enemy.TransitionToState(State.Idle);
        noiseListener.DetectNoise(noise);
        // A knock-down during the wait cancels it, so 3 s later the enemy is still Ragdoll and has
        // not gone to investigate.
        enemy.TransitionToState(State.Ragdoll);
        Run(3f);
        Assert.Equal(State.Ragdoll, enemy.CurrentState);
    }

    [Fact]
    public void KnockedDownEnemyStopsAndStandsUpWhereItsRagdollLies()
    {
        EnemyMovement enemy = Scene.Enemy(Origin);
        Animator animator = enemy.GetComponentInChildren<Animator>();
        Rigidbody hips = enemy.GetComponentInChildren<Rigidbody>();
        Run(0.1f);

        enemy.TransitionToState(State.Ragdoll);
        // While ragdolled, both the agent and the animator should be off, so neither moves the
        // body.
        Assert.False(enemy.GetComponent<NavMeshAgent>().enabled || animator.enabled);

        // The hips are made non-kinematic and moved, as a fall would leave them. Standing up
        // should make the bones kinematic again and move the enemy to the hips' x and z, keeping
        // its own y of 0. The hips stay where they lie, at height 0.3, and the first clip played
        // should be enemyStandUpB.
        hips.isKinematic = false;
        hips.transform.position = new Vector3(3, 0.3f, 2);
        enemy.TransitionToState(State.StandUp);
        Assert.True(hips.isKinematic);
        Assert.Equal(new Vector3(3, 0, 2), enemy.transform.position);
        Assert.Equal(new Vector3(3, 0.3f, 2), hips.transform.position);
        Assert.Equal("enemyStandUpB", animator.statePlayed[0]);
    }
}

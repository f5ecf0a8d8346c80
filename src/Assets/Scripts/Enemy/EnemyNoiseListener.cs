/*
 * Turns a heard noise into an EnemyMovement state change. DetectNoise records where the noise came
 * from and then acts on the current state: it ignores the noise, goes straight to
 * InvestigateNoise, or enters WaitAfterNoise. The WaitAfterNoise setup starts
 * WaitBeforeInvestigatingSound, which investigates after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyNoiseListener : NoiseListener
{
    [Header("Enemy Noise Listener Settings")] [SerializeField]
    private float waitBeforeInvestigatingSoundDelay;
    [SerializeField] private List<EnemyMovement.EnemyState> ignoreNoiseStates;
    [SerializeField] private List<EnemyMovement.EnemyState> ignoreWaitStates;

    private EnemyMovement _enemyMovement;
    
    private void Start()
    {
        _enemyMovement = GetComponent<EnemyMovement>();
    }

    public override void DetectNoise(Transform targetEmittingNoise)
    {
        // The position is stored even when the noise is ignored, so InvestigateNoise heads to the
        // most recent noise heard.
        lastHeardPosition = targetEmittingNoise.position;

        Debug.Log("Detect Noise");
        
        // The ignore list is checked first, so a state listed in both lists ignores the noise.
        if (ignoreNoiseStates.Contains(_enemyMovement.CurrentState))
        { // If we should ignore the noise
            Debug.Log("Ignoring Noise");
            return;
        }

        if (ignoreWaitStates.Contains(_enemyMovement.CurrentState))
        { // If we should just start investigating straight away
            Debug.Log("Ignoring Wait for noise");
            _enemyMovement.TransitionToState(EnemyMovement.EnemyState.InvestigateNoise);
            return;
        }
        
        Debug.Log("Enemy Detected Sound!");
        
        // In all other states, wait first and then move to the sound location
        _enemyMovement.TransitionToState(EnemyMovement.EnemyState.WaitAfterNoise);
    }

    public IEnumerator WaitBeforeInvestigatingSound()
    {
        yield return new WaitForSeconds(waitBeforeInvestigatingSoundDelay);
        _enemyMovement.TransitionToState(EnemyMovement.EnemyState.InvestigateNoise);
    }
}

/*
 * Hands the player's bodies, gathered from the player and its children in Awake, over to physics
 * and sets the Ragdoll state. A dead player's Death state is never overwritten here.
 */
using Mirror;
using UnityEngine;

public class PlayerRagdoll : NetworkBehaviour
{
    private Rigidbody[] _ragdollRigidbodies;
    private PlayerMovement _playerMovement;

    private void Awake()
    {
        _ragdollRigidbodies = GetComponentsInChildren<Rigidbody>();
        _playerMovement = GetComponent<PlayerMovement>();
    }

    [Command]
    public void CmdEnableRagdoll()
    { // Physics moves the bones from now on
        foreach (Rigidbody ragdollRigidbody in _ragdollRigidbodies)
        {
            ragdollRigidbody.isKinematic = false;
        }

        if (_playerMovement.CurrentState != PlayerMovement.PlayerState.Death)
        { // A dead player stays dead
            _playerMovement.CurrentState = PlayerMovement.PlayerState.Ragdoll;
        }
    }
}

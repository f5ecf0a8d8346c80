using Mirror;
using UnityEngine;

public class EnemyRagdoll : NetworkBehaviour
{
    [Header("Ragdoll Settings")]
    [SerializeField] private Transform hipsBone;

    private Rigidbody[] _ragdollRigidbodies;

    private void Awake()
    {
        _ragdollRigidbodies = GetComponentsInChildren<Rigidbody>();
    }

    [Command]
    public void CmdDisableRagdoll()
    { // The animator moves the bones again
        foreach (Rigidbody ragdollRigidbody in _ragdollRigidbodies)
        {
            ragdollRigidbody.isKinematic = true;
        }
    }

    public void StartGetUpSequence()
    { // Move the enemy to where its ragdoll lies, so it stands up there
        Vector3 hipsPosition = hipsBone.position;
        transform.position = new Vector3(hipsPosition.x, transform.position.y, hipsPosition.z);
        hipsBone.position = hipsPosition; // The hips stay where they lie
    }
}

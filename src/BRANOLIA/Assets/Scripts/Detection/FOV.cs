/*
 * Every delay seconds, finds the nearest target the object can see: colliders on targetMask within
 * viewRadius, inside the view cone, with no obstacleMask collider on the straight line to them. A
 * subclass must start FindTargetsWithDelay as a coroutine. closestTarget is reset at each search,
 * so it is null when nothing is seen.
 */
using System.Collections;
using UnityEngine;

public class FOV : MonoBehaviour
{
    [Header("FOV Settings")]
    [SerializeField] private float viewRadius;
    [Range(0, 360)]
    [SerializeField] private float viewAngle;
    [SerializeField] private float delay; // Seconds between two searches for targets
    [SerializeField] private LayerMask targetMask;
    [SerializeField] private LayerMask obstacleMask;

    public Transform closestTarget;

    protected IEnumerator FindTargetsWithDelay()
    {
        while (true)
        {
            yield return new WaitForSeconds(delay);
            FindClosestVisibleTarget();
        }
    }

    private void FindClosestVisibleTarget()
    {
        closestTarget = null;
        float closestDistance = float.MaxValue;

        foreach (Collider targetInRadius in Physics.OverlapSphere(transform.position, viewRadius, targetMask))
        {
            Vector3 directionToTarget = (targetInRadius.transform.position - transform.position).normalized;
            // viewAngle is the whole cone, so 120 accepts targets up to 60 degrees either side of
            // forward.
            if (Vector3.Angle(transform.forward, directionToTarget) > viewAngle / 2)
            { // The target is outside of the view angle
                continue;
            }

            float distanceToTarget = Vector3.Distance(transform.position, targetInRadius.transform.position);
            // The ray ends at the target's distance, so walls beyond the target don't block it.
            if (Physics.Raycast(transform.position, directionToTarget, out RaycastHit _, distanceToTarget, obstacleMask))
            { // There is an obstacle between the target and us
                continue;
            }

            if (distanceToTarget < closestDistance)
            {
                closestDistance = distanceToTarget;
                closestTarget = targetInRadius.transform;
            }
        }
    }
}

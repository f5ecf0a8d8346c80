/*
 * Lands an enemy's melee hit on a player and opens or closes the weapon's hit window.
 * HandleWeaponAttack acts only while EnemyMovement is in Attack and the touched collider's layer
 * bit is set in playerRigidbodiesLayerMask. On such a hit it damages the player, ragdolls them,
 * pushes the hit body away and disables the weapon collider, so one swing lands once. Animation
 * events and EnemyMovement's state setup toggle that collider.
 */
using Mirror;
using UnityEngine;

public class EnemyAttack : NetworkBehaviour
{
    [Header("Enemy Attack Settings")]
    [SerializeField] private int attackDamage;
    [SerializeField] private float attackForce;
    [SerializeField] private LayerMask playerRigidbodiesLayerMask;
    
    private EnemyMovement _enemyMovement;
    private EnemyWeapon _enemyWeapon;

    private void Awake()
    {
        _enemyMovement = GetComponent<EnemyMovement>();
        _enemyWeapon = GetComponentInChildren<EnemyWeapon>();
    }

    public void HandleWeaponAttack(Collider other)
    {
        if (_enemyMovement.CurrentState != EnemyMovement.EnemyState.Attack) return;
        
        Debug.Log("Handle weapon attack");
        // If the collider is on the player ragdoll layer
        if ((playerRigidbodiesLayerMask.value & (1 << other.gameObject.layer)) != 0)
        {
            PlayerRagdoll playerRagdoll = other.gameObject.GetComponentInParent<PlayerRagdoll>();
            PlayerHealth playerHealth = other.gameObject.GetComponentInParent<PlayerHealth>();
            
            if (playerRagdoll && playerHealth)
            {
                // Play weapon hit sound
                AudioManager.Instance.PlayOneShot(FMODEvents.Instance.weaponHit, other.transform.position);
                
                playerHealth.TakeDamage(attackDamage);
                playerRagdoll.CmdEnableRagdoll(); // Hit the player

                // With the enemy at (0,0,0) and the nearest point at (2,0,1), the direction is
                // about (0.89,0,0.45). It is scaled by attackForce and applied as one impulse to
                // the Rigidbody on the hit collider's own object.
                Vector3 attackForceDirection = (other.ClosestPoint(transform.position) - transform.position).normalized;
                other.gameObject.GetComponent<Rigidbody>().AddForce(attackForceDirection * attackForce, ForceMode.Impulse);
                
                DisableWeaponCollider();
            }
        }
    }

    /// <summary>
    /// Both toggles act on the first Collider of the child EnemyWeapon, and do nothing when no such
    /// child was found in Awake.
    /// </summary>
    public void DisableWeaponCollider()
    {
        if (_enemyWeapon)
        {
            Debug.Log("Disabling weapon collider");
            
            _enemyWeapon.GetComponent<Collider>().enabled = false;
        }
    }
    
    public void EnableWeaponCollider()
    {
        if (_enemyWeapon)
        {
            Debug.Log("Enabling weapon collider");
            
            _enemyWeapon.GetComponent<Collider>().enabled = true;
        }
    }
}

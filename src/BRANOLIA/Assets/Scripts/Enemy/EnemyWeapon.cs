using UnityEngine;

public class EnemyWeapon : MonoBehaviour
{
    private EnemyAttack _enemyAttack;

    private void Awake()
    {
        _enemyAttack = GetComponentInParent<EnemyAttack>();
    }

    private void OnTriggerEnter(Collider other)
    { // The enemy decides what the hit does
        _enemyAttack.HandleWeaponAttack(other);
    }
}

/*
 * Holds the player's health, filled to maxHealth in Awake, and lowers it with each hit. At zero or
 * below, the player's state becomes Death. Health is not clamped: 100 minus 25 five times gives
 * -25.
 */
using Mirror;
using UnityEngine;

public class PlayerHealth : NetworkBehaviour
{
    [Header("Health Settings")]
    [SerializeField] private int maxHealth;

    [SyncVar] public int CurrentHealth;

    private PlayerMovement _playerMovement;

    private void Awake()
    {
        _playerMovement = GetComponent<PlayerMovement>();
        CurrentHealth = maxHealth;
    }

    public void TakeDamage(int damage)
    {
        CurrentHealth -= damage;

        if (CurrentHealth <= 0)
        { // The player has no health left
            _playerMovement.CurrentState = PlayerMovement.PlayerState.Death;
        }
    }
}

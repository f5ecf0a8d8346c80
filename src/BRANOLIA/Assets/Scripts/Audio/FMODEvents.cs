/*
 * Holds the FMOD event references for the game's sounds, assigned in the inspector and read by
 * other scripts through the static Instance. The first instance to wake becomes Instance, and any
 * later one is destroyed.
 */
using UnityEngine;
using FMODUnity;

/// <summary>
/// This class contains an instance of every FMOD Event in our game
/// </summary>
public class FMODEvents : MonoBehaviour
{
    /* -------------------Dungeon-------------------*/

    [field: Header("Dungeon Ambience")]
    [field: SerializeField]
    public EventReference dungeonAmbience { get; private set; }

    
    /* -------------------Player SFX-------------------*/
    [field: Header("Player SFX")]
    [field: SerializeField]
    public EventReference playerFootsteps { get; private set; }

    /// <summary>
    /// [field: SerializeField] serializes the property's backing field, so the inspector can set it
    /// while other scripts can only read it.
    /// </summary>
    [field: Header("Enemy SFX")]
    [field: SerializeField]
    public EventReference enemyFootsteps { get; private set; }

    [field: SerializeField]
    public EventReference enemyNoiseHeard { get; private set; }

    [field: SerializeField]
    public EventReference enemyChaseStarted { get; private set; }

    /* -------------------Item-------------------*/

    [field: Header("Item SFX")]
    [field: SerializeField]
    public EventReference itemPickUp { get; private set; }
    
    [field: SerializeField]
    public EventReference weaponHit { get; private set; }
    
    /* -------------------------------------------*/
    
    public static FMODEvents Instance { get; private set; }

    // Singleton instance
    private void Awake()
    {
        // Instance is set in Awake, so scripts that read FMODEvents.Instance need this object to
        // have woken first.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Debug.LogError("Found more than one FMOD Events instance in the scene.");
            Destroy(gameObject);
        }
    }
}

using FMOD.Studio;
using UnityEngine;
using FMODUnity;

/// <summary>
/// This AudioManager is a singleton class that will contain variables and functions relating to FMOD sounds
/// </summary>
public class AudioManager : MonoBehaviour
{
    [Header("Volume")]
    [Range(0, 1)]
    public float masterVolume = 1f;
    [Range(0, 1)]
    public float ambienceVolume = 1f;
    [Range(0, 1)]
    public float sfxVolume = 1f;

    private Bus masterBus;
    private Bus ambienceBus;
    private Bus sfxBus;

    private EventInstance _ambienceEventInstance;

    public static AudioManager Instance { get; private set; }

    /// <summary>
    /// The first instance wins and survives scene loads. Later instances log, destroy themselves,
    /// and skip bus setup.
    /// </summary>
    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            Debug.LogError("Found more than one audio manager in the scene");
            return;
        }
        else
        {
            Instance = this;
        }

        DontDestroyOnLoad(gameObject);

        // The bus paths must exist in the FMOD Studio project. "bus:/" is the master bus.
        masterBus = RuntimeManager.GetBus("bus:/");
        ambienceBus = RuntimeManager.GetBus("bus:/Ambience");
        sfxBus = RuntimeManager.GetBus("bus:/SFX");

    }

    /// <summary>
    /// Volumes are pushed every frame, so inspector slider changes take effect at once. They range
    /// from 0 (silent) to 1 (full).
    /// </summary>
    private void Update()
    {
        // Set volume
        masterBus.setVolume(masterVolume);
        ambienceBus.setVolume(ambienceVolume);
        sfxBus.setVolume(sfxVolume);
    }

    /// <summary>
    /// Play sound based on FMOD event path and position in world space
    /// </summary>
    /// <param name="sound">Path of the FMOD Event</param>
    /// <param name="worldPos">Position in world space</param>
    public void PlayOneShot(EventReference sound, Vector3 worldPos)
    {
        RuntimeManager.PlayOneShot(sound, worldPos);
    }

    /// <summary>
    /// Creates instance of an FMOD event
    /// </summary>
    /// <param name="eventReference">Path of event</param>
    /// <returns></returns>
    public EventInstance CreateEventInstance(EventReference eventReference)
    {
        return RuntimeManager.CreateInstance(eventReference);
    }

    public void InitializeAmbience(EventReference ambienceEventReference)
    {
        // One ambience handle is held. DestroyAmbience acts on whichever was created last.
        _ambienceEventInstance = CreateEventInstance(ambienceEventReference);
        _ambienceEventInstance.start();
    }

    public void DestroyAmbience()
    {
        // IF the event instance is valid AKA a sound is playing
        if (_ambienceEventInstance.isValid())
        {
            // IMMEDIATE cuts the sound without a fade. Release frees the instance once stopped,
            // and clearing the handle makes isValid false, so repeat calls do nothing.
            _ambienceEventInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            _ambienceEventInstance.release();

            // There is still a reference to _ambienceEventInstance. We must stop it completely 
            // Clear non-pointer reference
            _ambienceEventInstance.clearHandle();
        }
    }
}

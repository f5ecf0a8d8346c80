using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using Xunit;

public class AudioTests : SceneTest
{
    [Fact]
    public void OneAudioManagerOutlivesTheSceneAndSetsTheBusVolumes()
    {
        Engine.Frame(0.1f);
        AudioManager audioManager = AudioManager.Instance;
        // Volumes are set between frames, so they reach the buses only on the next frame; the
        // ambience bus is left unset and should stay at 1.
        audioManager.masterVolume = 0.5f;
        audioManager.sfxVolume = 0.2f;
        Engine.Frame(0.1f);
        Assert.Equal(0.5f, RuntimeManager.GetBus("bus:/").volume);
        Assert.Equal(1f, RuntimeManager.GetBus("bus:/Ambience").volume);
        Assert.Equal(0.2f, RuntimeManager.GetBus("bus:/SFX").volume);

        Engine.LoadScene();
        // The kept manager still exists, so the newcomers' Awake on the next frame is expected to
        // destroy them and leave Instance unchanged.
        AudioManager secondAudioManager = new GameObject("Audio").AddComponent<AudioManager>();
        FMODEvents secondEvents = new GameObject("Events").AddComponent<FMODEvents>();
        Engine.Frame(0.1f);
        Assert.True(audioManager);
        Assert.False(secondAudioManager);
        Assert.False(secondEvents);
        Assert.Same(audioManager, AudioManager.Instance);
    }

    [Fact]
    public void OneShotsPlayWhereAskedAndTheAmbienceStartsAndStopsOnce()
    {
        Engine.Frame(0.1f);
        AudioManager.Instance.PlayOneShot(FMODEvents.Instance.itemPickUp, new Vector3(1, 2, 3));
        Assert.Equal(("event:/itemPickUp", new Vector3(1, 2, 3)), Assert.Single(RuntimeManager.playedOneShots));

        AudioManager.Instance.InitializeAmbience(FMODEvents.Instance.dungeonAmbience);
        EventPlayback ambience = Assert.Single(RuntimeManager.instances);
        Assert.Equal("event:/dungeonAmbience", ambience.path);
        Assert.True(ambience.playing);

        AudioManager.Instance.DestroyAmbience();
        // The second call must not throw on an instance that is already released.
        AudioManager.Instance.DestroyAmbience();
        Assert.False(ambience.playing);
        Assert.True(ambience.released);
    }
}

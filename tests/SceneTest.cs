using UnityEngine;
using Xunit;

// The engine and the audio singletons are global, as in Unity: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test is a new play session with the audio object in its scene
public abstract class SceneTest
{
    protected SceneTest()
    {
        Engine.Reset();
        // The singletons are cleared so that this test's audio object becomes the instance rather
        // than one left over from the last test.
        typeof(AudioManager).GetProperty(nameof(AudioManager.Instance)).SetValue(null, null);
        typeof(FMODEvents).GetProperty(nameof(FMODEvents.Instance)).SetValue(null, null);
        Scene.Audio();
    }

    // Runs frames of a tenth of a second
    protected static void Run(float seconds)
    {
        // The -0.5 rounds the frame count: 2.9 s gives 29 frames, where float error in 2.9f * 10
        // could otherwise give 30.
        for (int frame = 0; frame < seconds * 10 - 0.5f; frame++) Engine.Frame(0.1f);
    }
}

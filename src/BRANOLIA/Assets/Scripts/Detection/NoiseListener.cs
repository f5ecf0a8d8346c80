using UnityEngine;

public abstract class NoiseListener : MonoBehaviour
{
    public Vector3 lastHeardPosition; // Where the last noise came from

    public abstract void DetectNoise(Transform targetEmittingNoise);
}

// Stand-in for Cinemachine: it moves no camera; it keeps what the scripts set.
using UnityEngine;

namespace Cinemachine
{
    /// <summary>
    /// Its lookup ignores the stage, unlike Cinemachine.
    /// </summary>
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        // Only body components stand in here: the one on the camera's object
        public CinemachineComponentBase GetCinemachineComponent(CinemachineCore.Stage stage) => GetComponent<CinemachineComponentBase>();
    }

    public class CinemachineComponentBase : MonoBehaviour { }

    public class CinemachineFramingTransposer : CinemachineComponentBase
    {
        public float m_CameraDistance = 10f;
    }

    public static class CinemachineCore
    {
        public enum Stage { Body }
    }
}

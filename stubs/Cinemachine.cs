// Stand-in for the virtual-camera library (Cinemachine): virtual cameras with a priority, follow and
// look-at targets, a lens and a noise component; the brain on the main camera makes the enabled one
// with the highest priority live once a frame (or on first use) and puts the camera on it.
using System.Linq;
using UnityEngine;

namespace Cinemachine
{
    public struct LensSettings
    {
        public float FieldOfView;
    }

    public interface ICinemachineCamera
    {
        int Priority { get; set; }
        GameObject VirtualCameraGameObject { get; }
    }

    public class CinemachineComponentBase : MonoBehaviour { }

    public sealed class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public float m_AmplitudeGain;
    }

    public sealed class CinemachineVirtualCamera : MonoBehaviour, ICinemachineCamera
    {
        public int m_Priority = 10;
        public LensSettings m_Lens = new LensSettings { FieldOfView = 60 };
        public Transform Follow { get; set; }
        public Transform LookAt { get; set; }
        public int Priority { get => m_Priority; set => m_Priority = value; }
        public GameObject VirtualCameraGameObject => gameObject;
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase => GetComponent<T>();
    }

    public sealed class CinemachineBrain : MonoBehaviour
    {
        ICinemachineCamera live;

        public ICinemachineCamera ActiveVirtualCamera
        {
            get
            {
                if (live == null || !((CinemachineVirtualCamera)live)) Choose();
                return live;
            }
        }

        void Choose()
        {
            var cameras = FindObjectsOfType<CinemachineVirtualCamera>().Where(c => c.enabled).ToArray();
            if (cameras.Length == 0) return;
            int top = cameras.Max(c => c.Priority);
            if (live == null || !((CinemachineVirtualCamera)live) || live.Priority < top || !((CinemachineVirtualCamera)live).isActiveAndEnabled)
                live = cameras.First(c => c.Priority == top);
        }

        void LateUpdate()
        {
            Choose();
            var vcam = live as CinemachineVirtualCamera;
            if (!vcam) return;
            transform.position = vcam.transform.position;
            transform.rotation = vcam.transform.rotation;
            GetComponent<Camera>().fieldOfView = vcam.m_Lens.FieldOfView;
        }
    }
}

// Stand-in for the Cinemachine camera package, which cannot run here: the virtual camera follows
// its target and shakes by its noise's gain; the brain moves the camera it sits on to it.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineBasicMultiChannelPerlin : MonoBehaviour
    {
        public float m_AmplitudeGain;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform Follow;
        static System.Random noise = new System.Random(1);

        public T GetCinemachineComponent<T>() where T : MonoBehaviour => GetComponent<T>();

        void Update()
        {
            float gain = GetComponent<CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain;
            Vector3 target = Follow.position;
            transform.position = new Vector3(target.x + shake(gain), target.y + shake(gain), transform.position.z);
        }

        static float shake(float gain) => gain * ((float)noise.NextDouble() - 0.5f);
    }

    public class CinemachineBrain : MonoBehaviour
    {
        void Update()
        {
            foreach (CinemachineVirtualCamera live in Engine.all<CinemachineVirtualCamera>())
            {
                Vector3 p = live.transform.position;
                transform.position = new Vector3(p.x, p.y, transform.position.z);
            }
        }
    }
}

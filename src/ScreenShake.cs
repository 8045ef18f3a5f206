/*
 * Shakes the Cinemachine camera by setting its Perlin noise amplitude. shake(intensity, time)
 * holds that amplitude for time seconds, after which Update resets it to 0 each frame.
 */
using Cinemachine;
using UnityEngine;

public class ScreenShake : MonoBehaviour
{
    CinemachineVirtualCamera vCamera;

    float shakeTime;

    public static ScreenShake Instance { get; private set; }

    // Start is called before the first frame update

    void Start()
    {
        Instance = this;
        shakeTime = 0;
        vCamera = GetComponent<CinemachineVirtualCamera>();
    }

    // Update is called once per frame
    private void Update()
    {
        if (Time.time > shakeTime)
        {
            shake(0);
        }
    }

    public void shake(float intensity, float time = 0)
    {
        vCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain = intensity;
        // With time 0 the end time is unchanged, so if it has already passed the shake is cleared
        // on the next frame.
        if (time != 0) shakeTime = Time.time + time;
    }
}

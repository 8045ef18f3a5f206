/*
 * Fills a resolution dropdown from the screen's supported modes, selects the entry matching the
 * current resolution, and syncs the fullscreen toggle. The other public methods are UI callbacks
 * that apply the choices. Dropdown indexes map straight onto the resolutions array taken in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class OptionsMenu : MonoBehaviour
{
    public Dropdown dropdown;
    public Toggle toggle;

    private Resolution[] resolutions;

    void Start()
    {
        resolutions = Screen.resolutions;

        dropdown.ClearOptions();

        List<string> options = new List<string>();
        int currResIndex = 0;
        for (int i = 0; i < resolutions.Length; i++)
        {
            string str = resolutions[i].width + " x " + resolutions[i].height + " " + getAspectRatio(resolutions[i].width, resolutions[i].height);
            options.Add(str);
            if (resolutions[i].width == Screen.currentResolution.width)
            {
                if (resolutions[i].height == Screen.currentResolution.height)
                {
                    currResIndex = i;
                }
            }
        }
        dropdown.AddOptions(options);
        dropdown.value = currResIndex;
        dropdown.RefreshShownValue();

        toggle.isOn = Screen.fullScreen;

    }

    /// <summary>
    /// Finds the greatest common divisor by Euclid's method and divides both sides by it. 1920 x
    /// 1080 gives 120, so "(16:9)". 1366 x 768 gives 2, so the width part is 683, which is over 20,
    /// and the result is an empty string. It also returns an empty string after 10 steps.
    /// </summary>
    string getAspectRatio(int width, int height)
    {
        int div = width;
        int denom = height;
        int safety = 0;

        while (denom != 0 && safety < 10)
        {
            safety++;
            int rem = denom;
            denom = div % denom;
            div = rem;
        }
        if (safety == 10 || width / div > 20)
        {
            return "";
        }
        return "(" + width / div + ":" + height / div + ")";
    }

    public void setResolution(int resInd)
    {
        Resolution resolution = resolutions[resInd];
        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
    }

    public void setVolume(float volume)
    {
        SoundManager.Instance.volume = volume;
    }

    public void setFullScreen(bool isFullScreen)
    {
        Screen.fullScreen = isFullScreen;
    }

}

/*
 * Fades a UI Image's alpha toward a target and then runs the LevelInfo step named by type: NEXT,
 * LOAD or DEATH. Any other type only fades.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FadeScreen : MonoBehaviour
{
    private Image screen;

    // Start is called before the first frame update
    private void Start()
    {
        screen = GetComponent<Image>();
    }

    // Update is called once per frame
    private void Update()
    {

    }

    public void fadeScreen(float alpha, float time, string type)
    {
        StartCoroutine(fade(alpha, time, type));
    }

    private IEnumerator fade(float alpha, float time, string type)
    {
        // Waits and steps in unscaled time, so the fade also runs while the game is paused.
        yield return new WaitForSecondsRealtime(0.2f);
        // Alpha moves at 1/time per second. For example, time 0.5 gives 2 per second, so 0 to 1
        // takes about 0.45 s before the final snap.
        float fadeSpeed = 1f / time;
        Color newColor = screen.color;
        // Stops within 0.1 of the target, then sets the target exactly.
        while (Mathf.Abs(newColor.a - alpha) > 0.1f)
        {
            if (newColor.a >= alpha)
            {
                newColor.a -= fadeSpeed * Time.unscaledDeltaTime;
                screen.color = newColor;
            }
            else
            {
                newColor.a += fadeSpeed * Time.unscaledDeltaTime;
                screen.color = newColor;
            }
            yield return null;
        }

        newColor.a = alpha;
        screen.color = newColor;

        LevelInfo levelInfo = GameObject.Find("LevelInfo").GetComponent<LevelInfo>();
        if (type == "NEXT") levelInfo.actuallyNextFloor();
        else if (type == "LOAD") levelInfo.actuallyLoadFloor();
        else if (type == "DEATH") levelInfo.actuallyDie();
    }
}

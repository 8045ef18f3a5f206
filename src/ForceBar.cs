/*
 * Draws a force meter by pulling a fill element's right edge in, in proportion to the level's
 * current force over its maximum, and can make the meter blink dark red. Start finds the objects
 * named "Fill" and "Bar" by name, caches their images and starting colors, and draws the first
 * ratio. Update redraws only when either value from LevelInfo has changed. flashRed starts a
 * coroutine that swaps both colors back and forth and then restores the cached ones.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ForceBar : MonoBehaviour {
    private GameObject fill;
    private GameObject bar;
    
    private LevelInfo levelInfo;

    private float currForce;
    private float maxForce;

    private float barSize;

    private Image fillImage;
    private Image barImage;

    private Color origColor;
    private Color barColor;
    
    void Start(){
        fill = GameObject.Find("Fill");
        bar = GameObject.Find("Bar");
        fillImage = fill.GetComponent<Image>();
        barImage = bar.GetComponent<Image>();
        // These colors are cached before any flash runs, so flash can restore them when it ends.
        origColor = fillImage.color;
        barColor = barImage.color;

        levelInfo = LevelInfo.Instance;
        barSize = GetComponent<RectTransform>().rect.width;
        currForce = levelInfo.getForceBar();
        maxForce = levelInfo.getMaxForceBar();
        updateBar(currForce / maxForce);
    }

    void Update(){
        if(levelInfo.getForceBar() != currForce || levelInfo.getMaxForceBar() != maxForce){
            currForce = levelInfo.getForceBar();
            maxForce = levelInfo.getMaxForceBar();
            updateBar(currForce / maxForce);
        }
    }

    private void updateBar(float percentage){
        //Reseting the bar size in case the window was resized
        barSize = GetComponent<RectTransform>().rect.width;
        // The right offset becomes minus the unfilled share of the width. For example, width 200
        // and percentage 0.25 give an x of -150, leaving a quarter of the bar visible, while y is
        // kept unchanged.
        fill.GetComponent<RectTransform>().offsetMax = new Vector2(-barSize * (1f - percentage), fill.GetComponent<RectTransform>().offsetMax.y);
    }

    public void flashRed(){
        StartCoroutine(flash(0.35f));
    }

    /// <summary>
    /// The first frame always toggles, because nextInterval starts at 0. After that the colors swap
    /// each time at least 0.075 s of frame time has passed, until 0.35 s in total. At the end both
    /// images go back to their cached colors, whatever state the toggle was in.
    /// </summary>
    private IEnumerator flash(float time){
        float currTime = 0;
        float interval = 0.075f;
        float nextInterval = 0;
        bool flash = false;
        Color newColor = new Color(0.4862745f, 0f, 0.11764706f, 1f);

        while(currTime < time){
            currTime = currTime + Time.deltaTime;
            if(currTime > nextInterval){
                nextInterval = currTime + interval;
                if(flash){
                    barImage.color = barColor;
                    fillImage.color = origColor;
                }else{
                    barImage.color = newColor;
                    fillImage.color = newColor;
                }
                flash = !flash;
            }
            yield return null;
        }
        fillImage.color = origColor;
        barImage.color = barColor;
    }
}

/*
 * Death screen: fades a child panel named Panel at one alpha unit per second. Its buttons reload
 * the scene before it in build order, go to scene 0, or quit.
 */
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;

public class RespawnNav : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(fade());
    }

    void Update()
    {

    }

    IEnumerator fade()
    {
        Image panel = transform.Find("Panel").GetComponent<Image>();
        Color newColor = panel.color;
        float fadeSpeed = 1f;

        while (newColor.a > 0.1f)
        {
            newColor.a -= fadeSpeed * Time.deltaTime;
            panel.color = newColor;
            yield return null;
        }

        // The panel is removed once alpha drops below 0.1 instead of fading fully.
        Destroy(transform.Find("Panel").gameObject);
    }

    public void respawnGame()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex - 1);
    }

    public void mainMenu()
    {
        SceneManager.LoadScene(0);
    }

    public void quitGame()
    {
        Application.Quit();
    }

}

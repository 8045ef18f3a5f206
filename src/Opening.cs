/*
 * Types a fixed list of intro lines into a UI Text one character at a time, pauses after each full
 * line, then fades the text and loads the next scene. letterIndex doubles as state: it counts up
 * while typing, equals the line length when the line is done, and is -1 while waiting to clear and
 * move on. Fire1 completes the current line at once or, during the pause, skips ahead to the next
 * line.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Opening : MonoBehaviour
{
    Text text;
    string[] openingScrawl;
    string printText;
    int currIndex;
    int letterIndex;

    [SerializeField]
    public float newTextTime;
    [SerializeField]
    public float letterSpeed;

    bool finished;

    private float nextLetterTime;

    void Start()
    {
        text = GetComponent<Text>();
        openingScrawl = new string[] { "A long time ago on a planet far, far away...", "There was placeholder text...", "For now, this is where the instructions are: ", "'WASD' to move, 'Fire1' to shoot.",
                                        "'F' to teleport a short distance, '1' to teleport back to spawn.", "'Fire2' to hold enemies, '2' to push held enemies.", "'SPACE' to slow enemies, 'Q' to heal.",
                                        "Stair tiles allow you to move to the next floor. The goal is to get as far as possible.", "This game is in early development."};
        currIndex = 0;
        nextLetterTime = 0f;
    }

    void Update()
    {
        if (finished)
        {
            return;
        }
        if (Time.time > nextLetterTime && !finished)
        {
            // Line complete: switch to the waiting state for newTextTime seconds.
            if (letterIndex == openingScrawl[currIndex].Length)
            {
                letterIndex = -1;
                nextLetterTime = Time.time + newTextTime;
            }
            else if (letterIndex == -1)
            {
                currIndex++;
                text.text = "";
                letterIndex++;
            }
            else
            {
                // Delay per letter is 1 / letterSpeed; a letterSpeed of 20 gives 0.05 s.
                nextLetterTime = Time.time + 1/letterSpeed;
                text.text += openingScrawl[currIndex][letterIndex];
                letterIndex++;
            }

            // Moving past the last line makes currIndex equal the array length, which ends the
            // sequence.
            if (currIndex == openingScrawl.Length)
            {
                finished = true;
                StartCoroutine(fadeToBlack());
            }
        }
        if (Input.GetButtonDown("Fire1"))
        {
            // During the pause, Fire1 skips the wait; nextLetterTime of 0 lets typing resume on
            // the next frame.
            if (letterIndex == -1)
            {
                currIndex++;
                letterIndex = 0;
                text.text = "";
                nextLetterTime = 0f;
            }
            else
            {
                text.text = openingScrawl[currIndex];
                letterIndex = openingScrawl[currIndex].Length;
            }

            if (currIndex == openingScrawl.Length)
            {
                finished = true;
                StartCoroutine(fadeToBlack());
            }
        }

    }

    IEnumerator fadeToBlack()
    {
        Color currColor = text.color;
        float fadeSpeed = 5f;
        while (currColor.a > 0.01)
        {
            // Alpha drops by 1/300 per frame, not per second, so fading from 1 takes about 297
            // frames, around 5 s at 60 fps.
            currColor.a -= 1 / fadeSpeed * 10f / 600f;
            text.color = currColor;
            yield return null;
        }

        startGame();
    }


    public void startGame()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }

}

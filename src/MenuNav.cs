/*
 * Button handlers for the main menu: start loads the next scene in build order after 0.4 s, and
 * hover and click play UI sounds.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class MenuNav : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void startGame()
    {
        // Invoke finds the method by name, so renaming actuallyStartGame breaks this without a
        // compile error.
        Invoke("actuallyStartGame", 0.4f);
    }

    void actuallyStartGame()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }

    public void quitGame()
    {
        Application.Quit();
    }

    public void buttonHover()
    {
        SoundManager.Instance.playSound(SoundManager.Sound.buttonHover);
    }

    public void buttonClick()
    {
        SoundManager.Instance.playSound(SoundManager.Sound.buttonClick);
    }

}

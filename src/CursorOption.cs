using UnityEngine;

/// <summary>
/// Menu entry that applies its own texture through the scene object named "Cursor".
/// </summary>
public class CursorOption : MonoBehaviour
{
    public Texture2D cursorTexture;
    private CursorScript cursorScript;

    void Start()
    {
        cursorScript = GameObject.Find("Cursor").GetComponent<CursorScript>();
    }


    public void setCursor()
    {
        cursorScript.changeCursor(cursorTexture);
    }



}

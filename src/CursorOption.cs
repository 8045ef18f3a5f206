using UnityEngine;

/// <summary>
/// Menu entry that applies its own texture to the kept cursor.
/// </summary>
public class CursorOption : MonoBehaviour
{
    public Texture2D cursorTexture;
    private CursorScript cursorScript;

    void Start()
    {
        cursorScript = CursorScript.Instance;
    }


    public void setCursor()
    {
        cursorScript.changeCursor(cursorTexture);
    }



}

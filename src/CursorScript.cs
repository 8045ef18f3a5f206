using UnityEngine;

public class CursorScript : MonoBehaviour
{
    float cursorX = 64;
    float cursorY = 64;

    [SerializeField]
    private Texture2D cursorTexture;

    private void Awake() {
        DontDestroyOnLoad(this);
    }

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // The hardware cursor is hidden every frame so only the texture drawn in OnGUI shows.
        Cursor.visible = false;
    }
    
    public void changeCursor(Texture2D newCursor) {
        cursorTexture = newCursor;
    }

    private void OnGUI() {
        // Draws a 64x64 texture centred on the mouse; Event.current.mousePosition uses GUI
        // coordinates, which have y pointing down.
        GUI.DrawTexture(new Rect(Event.current.mousePosition.x - cursorX / 2, Event.current.mousePosition.y - cursorY / 2, cursorX, cursorY), cursorTexture);
    }
}

using UnityEngine;

public class CursorScript : MonoBehaviour
{
    float cursorX = 64;
    float cursorY = 64;

    [SerializeField]
    private Texture2D cursorTexture;

    public static CursorScript Instance;

    private void Awake() {
        // The first cursor is kept across loads; a later copy from a reloaded menu destroys
        // itself.
        if (Instance == null) {
            Instance = this;
            DontDestroyOnLoad(this);
        } else if (Instance != this) {
            Destroy(gameObject);
        }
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

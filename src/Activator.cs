/*
 * Ties a room or corridor's trigger area to its parent. When the player enters or leaves, it tells
 * the parent Corridor or RoomManager to change state. changeState fades this object's cover sprite
 * and the parent's minimap in opposite directions. The parent's tag alone decides which parent
 * component is used.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class Activator : MonoBehaviour
{
    private GameObject[] doors;

    private RoomManager roomManager;

    private Corridor corridor;

    private Tilemap minimap;

    private string type;

    void Awake()
    {
        type = transform.parent.tag;
        if(type == "Corridor")
        {
            corridor = transform.parent.GetComponent<Corridor>();
        }
        else
        {
            roomManager = transform.parent.GetComponent<RoomManager>();
        }
        minimap = transform.parent.Find("Minimap").GetComponent<Tilemap>();
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            // Corridors always go to IDLE on entry, but a room only moves from INACTIVE, so a room
            // in any other state, such as ACTIVE, is left as it is.
            if(type == "Corridor")
            {
                corridor.changeState("IDLE");
            }
            else if(roomManager.getState() == "INACTIVE")
            {
                roomManager.changeState("IDLE");
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            if(type == "Corridor")
            {
                corridor.changeState("INACTIVE");
            }
            else
            {
                roomManager.changeState("INACTIVE");
            }
        }
        else if(collision.gameObject.tag == "Projectile")
        {
            collision.gameObject.SetActive(false);
        }
    }

    public void changeState(string newState)
    {
        // Each state picks a target alpha and a speed: visited states clear the cover quickly,
        // NEVER makes it fully opaque, and INACTIVE dims it slowly to 0.3.
        if (newState == "ACTIVE" || newState == "IDLE")
        {
            StartCoroutine(fade(0, 5));
        }
        else if (newState == "NEVER")
        {
            StartCoroutine(fade(1, 5));
        }
        else if (newState == "INACTIVE")
        {
            StartCoroutine(fade(0.3f, 0.5f));
        }
    }

    public Vector2[] getArea()
    {
        // The corners are the scaled extent grown by one unit on each side; position (10,5) with
        // scale (6,4) gives (6,8) and (14,2).
        Vector2 topLeft = new Vector2(transform.position.x - transform.localScale.x / 2 - 1, transform.position.y + transform.localScale.y / 2 + 1);
        Vector2 botRight = new Vector2(transform.position.x + transform.localScale.x / 2 + 1, transform.position.y - transform.localScale.y / 2 - 1);
        return new Vector2[] {topLeft, botRight};
    }

    IEnumerator fade(float alpha, float fadeSpeed)
    {
        SpriteRenderer filter = GetComponent<SpriteRenderer>();
        Color newColor = filter.color;
        Color minimapColor = minimap.color;

        // Steps the alpha toward the target each frame, stops once it is within 0.1 and then snaps
        // to the exact value. The minimap alpha is always one minus the cover alpha. Dimming from
        // 1 to 0.3 at 0.5 per second runs about 1.2 seconds before the snap.
        while (Mathf.Abs(newColor.a - alpha) > 0.1f)
        {
            if(newColor.a >= alpha)
            {
                newColor.a = newColor.a - fadeSpeed * Time.deltaTime;
                filter.color = newColor;
                minimapColor.a = 1 - newColor.a;
                minimap.color = minimapColor;
            }
            else
            {
                newColor.a = newColor.a + fadeSpeed * Time.deltaTime;
                filter.color = newColor;
                minimapColor.a = 1 - newColor.a;
                minimap.color = minimapColor;
            }
            yield return null;
        }
        newColor.a = alpha;
        minimapColor.a = 1 - alpha;
        filter.color = newColor;
        minimap.color = minimapColor;
    }
}

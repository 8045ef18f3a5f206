/*
 * Shows or hides a door. ACTIVE makes the sprite opaque and enables its collider; any other state
 * hides it and disables the collider. A door sound plays on every change except to NEVER, which
 * gives a silent initial setup.
 */
using UnityEngine;

public class Door : MonoBehaviour
{
    private RoomManager roomManager;

    private void Start()
    {
        roomManager = transform.parent.GetComponent<RoomManager>();
    }
    public void changeState(string newState)
    {
        SpriteRenderer renderer = GetComponent<SpriteRenderer>();
        Color color = renderer.color;
        BoxCollider2D col = GetComponent<BoxCollider2D>();
        if (newState == "ACTIVE")
        {
            color.a = 1;
            col.enabled = true;
        }
        else
        {
            color.a = 0;
            col.enabled = false;
        }
        renderer.color = color;
        if (newState != "NEVER") SoundManager.Instance.playSound(SoundManager.Sound.door, transform.position);
    }
}

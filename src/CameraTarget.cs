/*
 * Each frame, places the camera target at the midpoint between the player and the mouse in world
 * space, kept within a square of half-width threshold around the player.
 */
using UnityEngine;

public class CameraTarget : MonoBehaviour
{

    public Camera cam;
    public Transform player;

    public float threshold;
    

    // Update is called once per frame
    void Update()
    {
        Vector3 mousePos = cam.ScreenToWorldPoint(Input.mousePosition);
        Vector3 newPos = (player.position + mousePos) / 2;

        // Example: player at (0,0), mouse at (10,4), threshold 3 gives a midpoint of (5,2),
        // clamped to (3,2).
        newPos.x = Mathf.Clamp(newPos.x, player.position.x - threshold, player.position.x + threshold);
        newPos.y = Mathf.Clamp(newPos.y, player.position.y - threshold, player.position.y + threshold);

        transform.position = newPos;
    }

    public void setThreshold(float newThreshold) {
        threshold = newThreshold;
    }
}

/*
 * Reads mouse and keyboard input each frame and turns it into the player's force abilities:
 * holding bodies under the cursor, pushing them, slowing the level, healing, a short-range
 * teleport and a jump to the world origin. Every ability pays from the force bar in LevelInfo
 * through useForce, which refuses and returns false when the bar is too low. The dragging list
 * holds the held bodies: a right-button press fills it, each held frame pulls them toward the
 * cursor and drains force, and release, key 2 or an empty bar clears it. Teleports run in two
 * steps, with a coroutine moving the player after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class Abilities : MonoBehaviour
{
    public Camera cam;
    Vector2 mousePos;

    LevelInfo levelInfo;

    // Blinking info
    int maxBlinkDist = 3;

    // Force info
    float forceCost = 10;

    [SerializeField]
    private GameObject blinkEffectPrefab;
    [SerializeField]
    private GameObject echoEffectPrefab;
    [SerializeField]
    private GameObject reEchoEffectPrefab;
    [SerializeField]
    private GameObject reverseBlinkEffectPrefab;

    [SerializeField]
    public float forceStrength;

    PlayerController playerController;

    /// <summary>
    /// Can keep bodies destroyed while held; the update loop skips those through the
    /// MissingReferenceException catch until the list is cleared.
    /// </summary>
    List<Rigidbody2D> dragging;

    /// <summary>
    /// Only the value "SENSE" is acted on, by the Space branch.
    /// </summary>
    string secondary;
    float secondaryCd;
    /// <summary>
    /// Time.time at which Space may trigger the sense again.
    /// </summary>
    float nextSecondary;

    void Start()
    {
        playerController = GetComponent<PlayerController>();
        dragging = new List<Rigidbody2D>();
        secondary = "SENSE";
        secondaryCd = 1f;
        nextSecondary = 0f;

        levelInfo = LevelInfo.Instance;
    }

    void Update()
    {
        if (levelInfo.getPaused())
        {
            return;
        }

        // No ability can start or be held while the player is immobilized, for example during a
        // blink.
        if (!playerController.isMobile())
        {
            return;
        }

        mousePos = cam.ScreenToWorldPoint(Input.mousePosition);

        if (Input.GetButtonUp("Fire2"))
        {
            dragging.Clear();
        }
        if (Input.GetButton("Fire2"))
        {
            for (int i = 0; i < dragging.Count; i++)
            {
                Vector2 mouseDiff = new Vector2(0,0);
                // Reading a destroyed body throws MissingReferenceException; that entry is skipped
                // for this frame.
                try
                {
                    mouseDiff = mousePos - dragging[i].position;
                }
                catch (MissingReferenceException)
                {
                    continue;
                }

                if (dragging[i].tag == "Enemy")
                {
                    // Re-applied on every held frame, so the enemy stays immobilized for as long
                    // as it is held.
                    dragging[i].GetComponent<Enemy>().immobilize(forceStrength / 600f);
                }

                float length = mouseDiff.magnitude;
                mouseDiff.Normalize();
                // Velocity = 0.3 * direction * forceStrength^1.2 / mass * min(distance², 3),
                // clamped to ±40. With forceStrength 100, mass 1 and the cursor 0.5 units away
                // along x: 100^1.2 ≈ 251, 0.3 * 251 * 0.25 ≈ 18.8. At 1 unit the result is about
                // 75, clamped to 40. Past about 1.73 units the distance factor stops growing.
                float xForce = Mathf.Clamp(0.3f * mouseDiff.x * Mathf.Pow(1f, 1f / forceStrength) * Mathf.Pow(forceStrength, 1.2f) / dragging[i].mass * Mathf.Clamp(length * length, 0f, 3), -40f, 40f);
                float yForce = Mathf.Clamp(0.3f * mouseDiff.y * Mathf.Pow(1f, 1f / forceStrength) * Mathf.Pow(forceStrength, 1.2f) / dragging[i].mass * Mathf.Clamp(length * length, 0f, 3), -40f, 40f);
                // Velocity is overwritten rather than added to, so held bodies ignore their
                // earlier motion.
                dragging[i].velocity = new Vector2(xForce, yForce);
            }

            // Upkeep is forceCost / 30 per frame, which is 0.33 with forceCost 10. When the bar
            // cannot cover it, the hold drops; this frame's pull has already been applied.
            if (levelInfo.getForceBar() < forceCost / 30)
            {
                dragging.Clear();
            }
            else if (dragging.Count > 0)
            {
                levelInfo.useForce(forceCost / 30);
                SoundManager.Instance.playSound(SoundManager.Sound.hold, mousePos);
            }

        }

        // Else-if chain: at most one action starts per frame, in this priority order.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            echo();
        }
        else if (Input.GetKeyDown(KeyCode.Q))
        {
            heal();
        }
        else if (Input.GetButtonDown("Fire2"))
        {
            hold(mousePos);
        }
        else if (Input.GetKeyDown(KeyCode.Space))
        {
            if (secondary == "SENSE")
            {
                if (Time.time >= nextSecondary)
                {
                    if (!levelInfo.useForce(forceCost * 3))
                    {
                        return;
                    }
                    // Cooldown is 1 + forceStrength / 100 seconds. The sense lasts forceStrength /
                    // 100 seconds, so the cooldown always outlasts it and a second slow cannot
                    // stack on one that is still running.
                    nextSecondary = Time.time + secondaryCd + forceStrength / 100;
                    // Slow factor is 3 + forceStrength / 200. With forceStrength 100, speeds are
                    // divided by 3.5 for 1 s.
                    levelInfo.activateSense(forceStrength / 200f + 3, forceStrength / 100);
                }
            }
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            if (dragging.Count > 0)
            {
                if (!levelInfo.useForce(forceCost))
                {
                    return;
                }
                foreach (Rigidbody2D c in dragging)
                {
                    // Every held body gets the same player-to-cursor direction, not its own. Its
                    // speed is forceStrength / 15, about 6.7 at strength 100.
                    Vector2 diff = mousePos - playerController.getPlayerPos();
                    diff.Normalize();
                    c.velocity = diff * forceStrength / 15f;
                }
                // Cleared so the pushed bodies fly free instead of being pulled back next frame.
                dragging.Clear();
            }
        }
        else if (Input.GetKeyDown(KeyCode.F))
        {
            blink(mousePos);
        }
    }


    void heal()
    {
        // Checked before paying, so no force is spent at full health.
        if (levelInfo.getPlayerHealth() == levelInfo.getMaxPlayerHealth())
        {
            return;
        }
        if (!levelInfo.useForce(forceCost * 5))
        {
            return;
        }
        SoundManager.Instance.playSound(SoundManager.Sound.heal, playerController.getPlayerPos());
        playerController.getHealed(1);

    }

    /// <summary>
    /// Charges one frame of upkeep, then collects every Object or Enemy collider within
    /// forceStrength / 1000 of the cursor (0.1 units at strength 100).
    /// </summary>
    void hold(Vector2 mousePos)
    {
        if (!levelInfo.useForce(forceCost / 30))
        {
            return;
        }
        foreach (Collider2D collision in Physics2D.OverlapCircleAll(mousePos, forceStrength / 1000f))
        {
            if (collision.gameObject.tag == "Object" || collision.gameObject.tag == "Enemy")
            {
                dragging.Add(collision.gameObject.GetComponent<Rigidbody2D>());
            }
        }
    }

    void echo()
    {
        if (playerController.getIsFighting())
        {
            return;
        }
        if (!levelInfo.useForce(forceCost * 1.5f))
        {
            return;
        }
        // The destination is the world origin (0, 0).
        Vector2 playerPos = new Vector2(0, 0);
        // The 3 s immobilize covers the coroutine's 1 s wait plus 1.2 s hold, so input stays
        // blocked until it finishes.
        playerController.immobilize(3f);
        playerController.vanish(2.6f);
        Destroy(Instantiate(echoEffectPrefab, playerController.getPlayerPos() + new Vector2(0f,0.5f), Quaternion.identity), 1.2f);
        SoundManager.Instance.playSound(SoundManager.Sound.blink, playerController.getPlayerPos());
        StartCoroutine(reEcho(playerPos, 1f, 1.2f));
    }

    /// <summary>
    /// After delay, sets the camera's threshold to 0 and moves the player to pos. After a further
    /// time seconds it restores the threshold and plays the arrival effect near the origin.
    /// </summary>
    IEnumerator reEcho(Vector2 pos, float delay, float time)
    {
        yield return new WaitForSeconds(delay);
        CameraTarget cam = GameObject.Find("CameraPos").GetComponent<CameraTarget>();
        float threshold = cam.threshold;
        cam.setThreshold(0f);
        playerController.changePos(pos);
        yield return new WaitForSeconds(time);
        cam.setThreshold(threshold);
        GameObject go = Instantiate(reEchoEffectPrefab, new Vector2(0f, 0.3f), Quaternion.identity);
        SoundManager.Instance.playSound(SoundManager.Sound.blink, new Vector2(0f,0f));
        Destroy(go, 0.6f);
    }

    void blink(Vector2 aimPos)
    {
        // Force is spent before the destination is checked, so a blink with no valid landing still
        // costs forceCost.
        if (!levelInfo.useForce(forceCost))
        {
            return;
        }
        Vector2 pos = playerController.getPlayerPos();
        Vector2 diff = aimPos - pos;
        Vector2 adjustedPos = aimPos;
        // Caps the jump at maxBlinkDist along the aim line: from (0,0) aiming at (6,8), distance
        // 10 becomes (1.8, 2.4).
        if (diff.magnitude > maxBlinkDist)
        {
            adjustedPos = (diff.normalized * maxBlinkDist + pos);
        }
        bool validBlinkPos = false;
        bool isInCorridor = false;
        // Nine tries, each stepping 1/3 unit back toward the player, so the search can cover the
        // full 3-unit range.
        int safety = maxBlinkDist * 3;
        while (!validBlinkPos && safety > 0)
        {
            // A spot is valid only if a room tilemap under "Grid", or a child tagged Corridor, has
            // a tile there whose name matches the level's floor tile.
            foreach (Transform room in GameObject.Find("Grid").transform)
            {
                Tilemap tilemap = room.GetComponent<Tilemap>();
                if (tilemap.GetTile<Tile>(tilemap.WorldToCell(adjustedPos)) != null && tilemap.GetTile<Tile>(tilemap.WorldToCell(adjustedPos)).name == levelInfo.getFloorTile().name)
                {
                    validBlinkPos = true;
                    break;
                }
                foreach (Transform child in room)
                {
                    if (child.tag == "Corridor")
                    {


                        Tilemap corridorTilemap = child.GetComponent<Tilemap>();
                        if (corridorTilemap.GetTile<Tile>(corridorTilemap.WorldToCell(adjustedPos)) != null && corridorTilemap.GetTile<Tile>(corridorTilemap.WorldToCell(adjustedPos)).name == levelInfo.getFloorTile().name)
                        {
                            validBlinkPos = true;
                            isInCorridor = true;
                            break;
                        }
                    }

                }
            }
            safety--;
            if (!validBlinkPos) adjustedPos -= diff.normalized / 3;
        }

        // Landing in a corridor is refused while the player is fighting.
        if (isInCorridor && playerController.getIsFighting())
        {
            validBlinkPos = false;
        }

        // Sound, vanish and effect play even when no valid spot was found; reBlink then leaves the
        // player where they were.
        SoundManager.Instance.playSound(SoundManager.Sound.blink, pos);
        playerController.immobilize(0.8f);
        playerController.vanish(0.5f);
        Destroy(Instantiate(blinkEffectPrefab, pos + new Vector2(0f,0.25f), Quaternion.identity), 0.6f);
        StartCoroutine(reBlink(adjustedPos, validBlinkPos, 0.5f));

    }

    IEnumerator reBlink(Vector2 pos, bool valid, float time)
    {
        yield return new WaitForSeconds(time);
        if (valid)
        {
            playerController.changePos(pos);
        }
        // The arrival effect spawns at pos whether or not the player moved.
        Destroy(Instantiate(reverseBlinkEffectPrefab, pos + new Vector2(0f, 0.25f), Quaternion.identity), 0.3f);

        SoundManager.Instance.playSound(SoundManager.Sound.blink, pos);
    }

}

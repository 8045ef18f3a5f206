/*
 * Moves and animates the player. Update reads the keyboard and mouse into fields, and FixedUpdate
 * turns them into velocity, a footstep sound and the aim of the FireObject child. Damage and
 * healing are passed on to LevelInfo, with damage ignored while vanished. immobilize and vanish
 * limit movement and visibility for a set time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    private float xMove;
    private float yMove;
    private Vector2 mousePos;
    private Vector2 movement;

    public Rigidbody2D player;
    public Camera cam;

    private LevelInfo levelInfo;

    private Animator animator;

    private bool vanished = false;

    private bool mobile = true;

    private float nextMobileTime;

    private bool isFighting = false;

    void Start()
    {
        player = GetComponent<Rigidbody2D>();
        levelInfo = LevelInfo.Instance;

        animator = GetComponent<Animator>();
    }
    void Update()
    {
        // While immobilized, movement is zeroed and the animator gets speed 0 until the stored
        // time passes.
        if (!mobile)
        {
            if (Time.time > nextMobileTime)
            {
                mobile = true;
            }
            else
            {
                movement = Vector2.zero;
                animator.SetFloat("speed", movement.magnitude);
                return;
            }
        }

        if (levelInfo.getPaused())
        {
            return;
        }

        // Right/D wins over Left/A, and Up/W wins over Down/S, when both are held.
        if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
        {
            xMove = 1;
        }
        else if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
        {
            xMove = -1;
        }
        else
        {
            xMove = 0;
        }

        if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W))
        {
            yMove = 1;
        }
        else if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S))
        {
            yMove = -1;
        }
        else
        {
            yMove = 0;
        }

        mousePos = cam.ScreenToWorldPoint(Input.mousePosition);
        movement = new Vector2(xMove, yMove);
        // The thresholds differ: x needs more than 0.5 and y more than 0.1 of the normalized
        // direction, so a diagonal (0.707, 0.707) sets both moveX and moveY to 1.
        if (Mathf.Abs(movement.normalized.x) <= 0.5)
        {
            animator.SetFloat("moveX", 0);
        }
        else if (movement.normalized.x > 0)
        {
            animator.SetFloat("moveX", 1);
        }
        else if (movement.normalized.x < 0)
        {
            animator.SetFloat("moveX", -1);
        }

        if (Mathf.Abs(movement.normalized.y) <= 0.1)
        {
            animator.SetFloat("moveY", 0);
        }
        else if (movement.normalized.y > 0)
        {
            animator.SetFloat("moveY", 1);
        }
        else if (movement.normalized.y < 0)
        {
            animator.SetFloat("moveY", -1);
        }
        
        // speed uses the unnormalized vector, so a diagonal reports about 1.414.
        animator.SetFloat("speed", movement.magnitude);
    }

    void OnCollisionEnter2D(Collision2D collision)
    {

    }

    public void getHit()
    {
        if (!vanished)
        {
            levelInfo.takeDamage();
        }
    }

    public void getHealed(int amount)
    {
        levelInfo.getHealed(amount);
    }

    public Vector2 getPlayerPos()
    {
        return player.transform.position;
    }

    public void changePos(Vector2 pos)
    {
        player.transform.position = pos;
    }

    public void immobilize(float time)
    {
        mobile = false;
        // Mobility returns in Update once Time.time passes this value.
        nextMobileTime = Time.time + time;
    }

    public bool isVanished()
    {
        return vanished;
    }

    public bool getIsFighting()
    {
        return isFighting;
    }

    public void setIsFighting(bool fight)
    {
        isFighting = fight;
    }

    /// <summary>
    /// Hides the player by setting alpha 0 on the player and on the object named Weapon, moving to
    /// the Ignore Raycast layer and disabling every CircleCollider2D; reappear undoes each step
    /// after the given seconds.
    /// </summary>
    public void vanish(float time)
    {
        vanished = true;
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        foreach (CircleCollider2D circleCollider in GetComponents<CircleCollider2D>())
        {
            circleCollider.enabled = false;
        }
        Color color = spriteRenderer.color;
        color.a = 0;
        spriteRenderer.color = color;
        GameObject.Find("Weapon").GetComponent<SpriteRenderer>().color = color;
        StartCoroutine(reappear(time));
    }

    IEnumerator reappear(float time)
    {
        yield return new WaitForSeconds(time);
        gameObject.SetActive(true);
        gameObject.layer = LayerMask.NameToLayer("Default");
        foreach (CircleCollider2D circleCollider in GetComponents<CircleCollider2D>())
        {
            circleCollider.enabled = true;
        }
        vanished = false;
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        Color color = spriteRenderer.color;
        color.a = 1;
        spriteRenderer.color = color;
        // The weapon receives the player's full colour, not just its alpha.
        GameObject.Find("Weapon").GetComponent<SpriteRenderer>().color = color;
    }

    public bool isMobile()
    {
        return mobile;
    }
    private void FixedUpdate()
    {
        // Normalizing keeps diagonal speed equal to straight speed.
        movement.Normalize();
        player.velocity = new Vector2(movement.x * levelInfo.getPlayerSpeed(), movement.y * levelInfo.getPlayerSpeed());
        if (player.velocity.magnitude > 0.5f)
        {
            SoundManager.Instance.playSound(SoundManager.Sound.step1, player.position);
        }

        Vector2 lookDir = mousePos - player.position;
        // Subtracting 90 makes 0 mean the mouse is straight up. Results run from -270 to 90, with
        // the mouse to the right at -90 and straight down at -180.
        float angle = Mathf.Atan2(lookDir.y, lookDir.x) * Mathf.Rad2Deg - 90f;
        Transform fireObject = player.transform.Find("FireObject");

        // Within 90 degrees of straight up, the weapon object gets z 1; otherwise it gets -1.
        if(Mathf.Abs(angle) < 90)
        {
            fireObject.position = new Vector3(fireObject.position.x, fireObject.position.y, 1);
        }
        else
        {
            fireObject.position = new Vector3(fireObject.position.x, fireObject.position.y, -1);
        }

        // Angles between 0 and -180 mean the mouse is to the right of the player; elsewhere the
        // weapon is mirrored on x.
        if (angle < 0 && angle > -180)
        {
            fireObject.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            fireObject.localScale = new Vector3(-1, 1, 1);
        }
        changeFaceDir(angle);
        // Rotating by the difference from the current z angle leaves the weapon at exactly the aim
        // angle around the player.
        fireObject.RotateAround(player.transform.position, Vector3.forward, angle - fireObject.eulerAngles.z);
    }

    private void changeFaceDir(float angle)
    {
        float faceDir = 3;
        // Sorts the aim angle into buckets. The mouse directly to the right gives -90, which fails
        // > -90 and lands in 2; straight down gives -180 and lands in 3.
        if (angle > 30f)
        {
            faceDir = 0.5f;
        }
        else if (Mathf.Abs(angle) <= 30f)
        {
            faceDir = 1;
        }
        else if (angle > -90f)
        {
            faceDir = 1.5f;
        }
        else if (angle > -150f)
        {
            faceDir = 2f;
        }
        else if (angle > -210f)
        {
            faceDir = 3f;
        }
        else
        {
            faceDir = 0;
        }

        animator.SetFloat("faceDir", faceDir);
    }
}

/*
 * Drives an enemy through a PATROL, ALERT and CHASE state machine, advanced once per frame by
 * Update. Update casts a ray toward the player and hands the hit to the current state's action.
 * Subclasses supply per-type multipliers through setIndValues, which Start calls before setting
 * health. Those multipliers are combined with level-wide values from LevelInfo. Damage arrives
 * through getHit, from bombs, hard impacts or leaving the floor. getHit also sets the dying flag,
 * which pauses Update during a short stun or for good on death. knockback and immobilize let other
 * code override movement.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public abstract class Enemy : MonoBehaviour
{
    protected BulletPool bulletPool;

    public GameObject blasterEffectPrefab;
    public GameObject alertEffectPrefab;

    protected LevelInfo levelInfo;
    protected Transform player;
    protected Rigidbody2D enemy;
    protected Vector2 playerPos;
    protected Vector2 lookDir;
    protected Transform aimObject;
    protected float angle;

    protected Animator animator;
    protected Animator blasterAnimator;

    protected float enemySight;

    protected int health;

    /// <summary>
    /// Game-time stamps compared against Time.time: the earliest next shot, the end of the current
    /// alert pause, and the end of an immobilization.
    /// </summary>
    protected float nextFireTime;
    protected float nextAlertTime;
    protected float nextMobile;
    /// <summary>
    /// Walk-animation direction bucket; changeFaceDir maps it from the aim angle.
    /// </summary>
    protected float faceDir;
    /// <summary>
    /// Holds PATROL, CHASE or ALERT; Update ignores any other value.
    /// </summary>
    protected string state;

    protected Vector2 patrolDir;
    protected float patrolTime;
    protected float alertTime = 1;

    protected bool mobile = true;

    // individual values, most are multipliers
    protected float indSight;
    protected float indFireRate;
    protected float indSpeed;
    protected int indHealth;
    protected float indSpread;
    protected string weaponName;

    /// <summary>
    /// Set by every hit with a positive amount. It is cleared 0.2 s later by stopDying unless the
    /// hit was fatal, so it also acts as a hit stun.
    /// </summary>
    protected bool dying;

    protected abstract void setIndValues();

    // Start is called before the first frame update
    void Start()
    {
        // This is a global physics setting. It keeps the line-of-sight ray, which starts at the
        // enemy's own position, from hitting the enemy's own collider.
        Physics2D.queriesStartInColliders = false;
        bulletPool = BulletPool.Instance;

        levelInfo = LevelInfo.Instance;
        enemy = GetComponent<Rigidbody2D>();
        aimObject = enemy.transform.Find("FireObject");
        player = GameObject.FindGameObjectWithTag("Player").transform;
        enemySight = levelInfo.getEnemySight();
        animator = GetComponent<Animator>();
        faceDir = 3f;
        // faceDir is overwritten here: an angle of 90 falls in the above-30 bucket, so the enemy
        // starts with faceDir 0.5 and a mirrored fire point.
        changeFaceDir(90f);
        patrolDir = new Vector2(0f, 0f);
        state = "PATROL";
        blasterAnimator = transform.Find("FireObject").Find("Weapon").GetComponent<Animator>();

        setIndValues();
        // setIndValues must run before this line, or health would copy an unset indHealth of 0.
        health = indHealth;
    }

    // wander around, and get alerted if the player is in sight
    protected virtual void patrolAction(RaycastHit2D sight) {
        // change patrol direction after some time
        if (Time.time > patrolTime) {
            float patrolDur = Random.Range(2f, 7f);
            patrolTime = Time.time + patrolDur;
            patrolDir = new Vector2(Random.Range(-1, 2), Random.Range(-1, 2));
            patrolDir.Normalize();

            angle = Mathf.Atan2(patrolDir.y, patrolDir.x) * Mathf.Rad2Deg - 90f;
            changeFaceDir(angle);

            enemy.velocity = new Vector2(patrolDir.x * levelInfo.getEnemySpeed(), patrolDir.y * levelInfo.getEnemySpeed()) * indSpeed;
        }

        // check if it has collided with a wall and needs to turn back
        if (enemy.velocity.magnitude < levelInfo.getEnemySpeed() * 0.7f * indSpeed) {
            patrolTime = 0;
        } else {
            enemy.velocity = new Vector2(patrolDir.x * levelInfo.getEnemySpeed(), patrolDir.y * levelInfo.getEnemySpeed()) * indSpeed;
        }

        // actually check if he sees the player
        if (sight.collider != null && sight.collider.gameObject.tag == "Player" && sight.distance <= enemySight * indSight) {
            state = "ALERT";
            nextAlertTime = alertTime + Time.time;
            GameObject waitIcon = Instantiate(alertEffectPrefab, enemy.position, Quaternion.identity);
            waitIcon.transform.SetParent(transform);
            waitIcon.transform.position += new Vector3(0f, 1f, 0f);
            Destroy(waitIcon, 1f);

        }
    }

    // shoot, and close the gap if not adjacent anymore
    protected virtual void chaseAction(RaycastHit2D sight) {
        changeFaceDir(angle);
        if (Time.time >= nextFireTime) {
            shoot();
            nextFireTime = Time.time + 1 / (indFireRate * levelInfo.getEnemyFireRate());
        }

        // Example: level sight 10 and indSight 1. The enemy walks toward the player until 3 units
        // away, then stands and fires. It returns to PATROL beyond 18 units. This check runs after
        // the shot, so one more shot can be fired on the frame the chase ends.
        if (sight.distance >= enemySight * indSight * 0.3f) {
            lookDir.Normalize();
            enemy.velocity = new Vector2(lookDir.x * levelInfo.getEnemySpeed(), lookDir.y * levelInfo.getEnemySpeed()) * indSpeed;
        } else {
            enemy.velocity = new Vector2(0f, 0f);
        }

        if (sight.distance > enemySight * 1.8f * indSight) {
            state = "PATROL";
        }

        // A wall blocking the line of sight sends it to ALERT for alertTime (1 s) before deciding
        // again.
        if (sight.collider != null && sight.collider.gameObject.tag == "Map") {
            state = "ALERT";
            nextAlertTime = alertTime + Time.time;
        }
    }

    // run search
    protected virtual void alertAction(RaycastHit2D sight) {
        // Stands still for the alert pause while turning to face the player. Afterwards a wall in
        // the way sends it back to PATROL, and any other result, including no hit at all, sends it
        // to CHASE.
        changeFaceDir(angle);
        enemy.velocity = new Vector2(0f, 0f);
        if (Time.time > nextAlertTime) {
            if (sight.collider != null && sight.collider.gameObject.tag == "Map") {
                state = "PATROL";
            } else {
                state = "CHASE";
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Knockback velocity survives while dying is set, because nothing in this method runs to
        // overwrite it.
        if(levelInfo.getPaused() || dying) {
            return;
        }

        // Runs before the mobility and start checks, so an immobilized enemy or one on an
        // unstarted battleground can still be killed by leaving the floor.
        checkLocation();

        // look at the state, then update velocity and look
        if (!mobile) {
            if(Time.time > nextMobile) {
                mobile = true;
            } else {
                // The early return skips the state actions and the direction parameters, so only
                // the walk speed is zeroed.
                animator.SetFloat("speed", 0);
                return;
            }
        }

        // Assumes the enemy's parent has a BattleGround component.
        if(!transform.parent.GetComponent<BattleGround>().getStarted()) {
            return;
        }

        playerPos = player.position;
        lookDir = playerPos - enemy.position;
        // calculate angle between look and target direction
        angle = Mathf.Atan2(lookDir.y, lookDir.x) * Mathf.Rad2Deg - 90f;

        // calculate line of sight
        RaycastHit2D sight = Physics2D.Raycast(enemy.transform.position, lookDir, Mathf.Infinity);

        if (state == "PATROL") {
            patrolAction(sight);
        } else if (state == "CHASE") {
            chaseAction(sight);
        } else if (state == "ALERT") {
            alertAction(sight);
        }

        // Dead zones keep the sprite from flickering: horizontal movement counts only when its
        // normalized x exceeds 0.5, vertical when y exceeds 0.1. A stopped enemy has a zero
        // normalized velocity and sets both to 0.
        if (Mathf.Abs(enemy.velocity.normalized.x) <= 0.5) {
            animator.SetFloat("moveX", 0);
        } else if (enemy.velocity.normalized.x > 0) {
            animator.SetFloat("moveX", 1);
        } else if (enemy.velocity.normalized.x < 0) {
            animator.SetFloat("moveX", -1);
        }

        if (Mathf.Abs(enemy.velocity.normalized.y) <= 0.1) {
            animator.SetFloat("moveY", 0);
        } else if (enemy.velocity.normalized.y > 0) {
            animator.SetFloat("moveY", 1);
        } else if (enemy.velocity.normalized.y < 0) {
            animator.SetFloat("moveY", -1);
        }

        animator.SetFloat("faceDir", faceDir);
        animator.SetFloat("speed", Mathf.Abs(enemy.velocity.magnitude));
    }

    protected void changeFaceDir(float angle) {
        // set the fire point depth depending on the angle
        if (Mathf.Abs(angle) < 90) {
            aimObject.position = new Vector3(aimObject.position.x, aimObject.position.y, 1f);
        } else {
            aimObject.position = new Vector3(aimObject.position.x, aimObject.position.y, -1f);
        }

        // if negative angle, facing right
        if (angle < 0f && angle > -180f) {
            aimObject.localScale = new Vector3(1f, 1f, 1f);
        } else {
            aimObject.localScale = new Vector3(-1f, 1f, 1f);
        }

        // assign face direction integer for walk animations
        if (angle > 30f) {
            faceDir = 0.5f;
        } else if (Mathf.Abs(angle) <= 30f) {
            faceDir = 1f;
        } else if (angle > -90f) {
            faceDir = 1.5f;
        } else if (angle > -150f) {
            faceDir = 2f;
        } else if (angle > -210f) {
            faceDir = 3f;
        } else {
            faceDir = 0f;
        }

        // rotate fire point around to look at player
        aimObject.RotateAround(enemy.transform.position, Vector3.forward, angle - aimObject.eulerAngles.z);
    }

    protected virtual void shoot() {

        // Example: indSpread 2 with the level spread at 1 or above gives up to ±90 degrees of
        // deviation. Types that never set indSpread keep 0 and fire straight.
        float spreadRad = Mathf.Clamp01(levelInfo.getEnemySpread()) * indSpread;
        float randomSpread = (Random.value - 0.5f) * spreadRad * 90;
        Quaternion spread = new Quaternion();
        spread.eulerAngles = aimObject.eulerAngles + new Vector3(0, 0, randomSpread);
        bulletPool.spawnFromPool("EnemyBullet", aimObject.position, levelInfo.getEnemyBulletSpeed(), spread);

        GameObject blaster = Instantiate(blasterEffectPrefab, aimObject.position, aimObject.rotation);
        blaster.transform.Rotate(new Vector3(0,0,90));
        blaster.transform.position += (blaster.transform.up * -0.1f + blaster.transform.right * 0.2f);
        Destroy(blaster, 0.15f);
        blasterAnimator.Play(weaponName);

        SoundManager.Instance.playSound(SoundManager.Sound.enemyLaser, transform.position);
    }

    protected void OnCollisionEnter2D(Collision2D collision) {
        if (collision.gameObject.tag == "Object" || collision.gameObject.tag == "Map") {
            // Damage is the relative impact speed divided by 30 and truncated. A 65-unit impact
            // deals 2, and anything under 30 deals 0, which getHit ignores apart from the
            // subtraction.
            getHit((int)(collision.relativeVelocity.magnitude / 30));
        }

        // While stunned or dying, touching the player does not hurt it.
        if (collision.gameObject.tag == "Player" && !dying) {
            collision.gameObject.GetComponent<PlayerController>().getHit();
        }
    }

    public void knockback(Vector2 force) {
        // Replaces the velocity outright rather than adding a force.
        enemy.velocity = force;
    }

    public void getHit(int amount = 1) {
        health -= amount;
        if (amount > 0) {
            dying = true;
            // Each damaging hit restores 3 via restoreForce, and a kill restores a further 5.
            levelInfo.restoreForce(3f);
            if(state == "PATROL") {
                state = "CHASE";
            }
            // faceDir 0 or 0.5 mirrors the sprite for the hurt pose, and flipBack undoes it after
            // 0.5 s.
            if(faceDir <= 0.5) {
                enemy.GetComponent<SpriteRenderer>().flipX = true;
            }

            if (health <= 0) {
                animator.Play("st_dying");
                SoundManager.Instance.playSound(SoundManager.Sound.dying, transform.position);
                levelInfo.restoreForce(5f);
                transform.parent.GetComponent<BattleGround>().removeEnemy(gameObject);

                // Colliders are disabled at once so the corpse stops blocking and damaging during
                // the 0.8 s before it is destroyed. dying stays set, so Update no longer runs.
                foreach (var item in GetComponents<CircleCollider2D>())
                {
                    item.enabled = false;
                }
                foreach (var item in GetComponents<BoxCollider2D>())
                {
                    item.enabled = false;
                }

                Destroy(gameObject, 0.8f);
                return;
                
            }
            SoundManager.Instance.playSound(SoundManager.Sound.hit, transform.position);
            Invoke("flipBack", 0.5f);
            // Invoke finds these by method name, so renaming stopDying or flipBack stops them from
            // being called.
            Invoke("stopDying", 0.2f);
            animator.Play("st_hurt");
        }

        

    }

    protected void stopDying() {
        dying = false;
    }

    protected void flipBack() {
        enemy.GetComponent<SpriteRenderer>().flipX = false;
    }

    protected virtual void checkLocation() {
        // Reads the Tilemap on the grandparent, above the BattleGround parent. A cell with no tile
        // gives a null name, which counts as off the floor.
        Tilemap map = transform.parent.parent.GetComponent<Tilemap>();
        if(map.GetTile(map.WorldToCell(enemy.transform.position))?.name != levelInfo.getFloorTile().name && map.GetTile(map.WorldToCell(enemy.transform.position))?.name != levelInfo.getExitTile().name) {
            // Subtracting health + 1 always leaves health at -1, so the enemy dies whatever its
            // current health.
            getHit(health + 1);
        }
    }

    /// <summary>
    /// While immobilized, Update skips the state actions but keeps the current velocity, so a
    /// knockback can still carry the enemy.
    /// </summary>
    public void immobilize(float time = 1f) {
        mobile = false;
        nextMobile = Time.time + time;
    }
}

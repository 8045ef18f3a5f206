/*
 * A boss enemy reuses Enemy's fields, hit handling and facing logic but replaces startup, the
 * per-frame loop and chase movement. It starts in CHASE and its Update only ever runs chaseAction.
 * Its chaseAction sets no state, and getHit only changes PATROL, so the boss never patrols or goes
 * on alert. Unlike regular enemies it does not wait for a BattleGround to start. Its location
 * check reads the Tilemap on its direct parent.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class Boss : Enemy
{
    private void Start() {
        Physics2D.queriesStartInColliders = false;
        bulletPool = BulletPool.Instance;
        levelInfo = LevelInfo.Instance;
        enemy = GetComponent<Rigidbody2D>();
        aimObject = enemy.transform.Find("FireObject");
        player = GameObject.FindGameObjectWithTag("Player").transform;
        enemySight = levelInfo.getEnemySight();
        animator = GetComponent<Animator>();
        faceDir = 3f;
        changeFaceDir(90f);
        patrolDir = new Vector2(0f, 0f);
        state = "CHASE";
        blasterAnimator = transform.Find("FireObject").Find("Weapon").GetComponent<Animator>();

        setIndValues();
        // setIndValues must run first; with indHealth 2 the boss starts at 6 health.
        health = 3 * indHealth;
    }

    protected override void setIndValues() {
        indFireRate = 5f;
        indSight = 0.8f;
        indSpeed = 0.7f;
        indHealth = 2;
        indSpread = 2f;
        weaponName = "minigun";
    }

    /// <summary>
    /// Fires without any line-of-sight check. With indFireRate 5 and a level rate of 1, it fires
    /// every 0.2 s.
    /// </summary>
    protected void chaseAction(RaycastHit2D sight) {
        changeFaceDir(angle);
        if (Time.time >= nextFireTime) {
            shoot();
            nextFireTime = Time.time + 1 / (indFireRate * levelInfo.getEnemyFireRate());
        }

        // Holds position once within 0.4 times the level sight range (0.8 × 0.5), and otherwise
        // walks straight at the player at 0.7 times the level enemy speed.
        if (sight.distance >= enemySight * indSight * 0.5f) {
            lookDir.Normalize();
            enemy.velocity = new Vector2(lookDir.x * levelInfo.getEnemySpeed(), lookDir.y * levelInfo.getEnemySpeed()) * indSpeed;
        } else {
            enemy.velocity = new Vector2(0f, 0f);
        }
    }

    void Update() {
        if(levelInfo.getPaused() || dying) {
            return;
        }

        // Runs before the mobility check, so an immobilized boss can still fall off the floor.
        checkLocation();

        if (!mobile) {
            if(Time.time > nextMobile) {
                mobile = true;
            } else {
                animator.SetFloat("speed", 0);
                return;
            }
        }

        playerPos = player.position;
        lookDir = playerPos - enemy.position;
        angle = Mathf.Atan2(lookDir.y, lookDir.x) * Mathf.Rad2Deg - 90f;
        RaycastHit2D sight = Physics2D.Raycast(enemy.transform.position, lookDir, Mathf.Infinity);

        if (state == "CHASE") {
            chaseAction(sight);
        }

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

    protected override void checkLocation() {
        // A cell with no tile yields a null name, which matches neither tile name, so that case
        // also triggers the dying sequence. Setting dying stops further Updates while the 0.8 s
        // destroy timer runs.
        Tilemap map = transform.parent.GetComponent<Tilemap>();
        if(map.GetTile(map.WorldToCell(enemy.transform.position))?.name != levelInfo.getFloorTile().name && map.GetTile(map.WorldToCell(enemy.transform.position))?.name != levelInfo.getExitTile().name) {
            Destroy(gameObject, 0.8f);
            animator.Play("st_dying");
            dying = true;
        }
    }
}

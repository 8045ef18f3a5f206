/*
 * Holds one persistent set of level tuning values and the player's run state (health, force bar,
 * floor number, pause flag). Other scripts read these through getters and change them through
 * useForce, restoreForce, takeDamage and getHealed. The first instance becomes the static Instance
 * and survives scene loads; later copies destroy themselves. Floor changes, loading and death each
 * take two calls: the first pauses time and starts a FadeScreen fade with a tag, and the matching
 * actually... method unpauses and does the work. The sense effect divides speeds and live
 * projectile velocities by a factor, and a coroutine multiplies them back later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine;

public class LevelInfo : MonoBehaviour
{
    public static LevelInfo Instance;
    [SerializeField]
    public Font font;

    [SerializeField]
    public Tile floorTile;
    [SerializeField]
    public Tile wallTile;
    [SerializeField]
    public Tile minimapTile;
    [SerializeField]
    public Tile exitMinimapTile;
    [SerializeField]
    public Tile exitTile;

    [SerializeField]
    public GameObject[] enemyPrefabs;
    [Range(0f, 1f)]
    public float barrelSpawnFactor;
    [Range(0f, 1f)]
    public float enemySpawnFactor;
    [Range(0f, 1f)]
    public float enemySpread;

    [SerializeField]
    public float enemyFireRate;
    [SerializeField]
    public float bulletSpeed;
    [SerializeField]
    public float enemyBulletSpeed;
    [SerializeField]
    public float enemySight;

    [SerializeField]
    public int maxHealth;
    [SerializeField]
    public int maxForceBar;

    [SerializeField]
    public float enemySpeed;
    [SerializeField]
    public float playerSpeed;
    [SerializeField]
    public float playerFireRate;
    [SerializeField]
    public int maxRooms;
    [SerializeField]
    public int bossFloor;

    /// <summary>
    /// Survives scene reloads with the object, so it counts up across floors.
    /// </summary>
    private int floor = 1;

    private bool maxRoomsReached;

    private int playerHealth;
    /// <summary>
    /// A float so per-frame fractional costs such as forceCost / 30 can be charged.
    /// </summary>
    private float forceBar;

    private bool isInvinc;

    private bool paused;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            // Keeps health, force and floor across the same-scene reload that starts each new
            // floor.
            DontDestroyOnLoad(this);
        }
        else if (Instance != this)
        {
            // Destroy is deferred to the end of the frame, so the next line still runs for a
            // duplicate.
            Destroy(gameObject);
        }
        // Goes through Instance, so every scene load that brings a LevelInfo starts a load fade on
        // the persistent object.
        Instance.loadFloor();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Runs once for the persistent instance, so health and force carry over between floors
        // instead of refilling.
        playerHealth = maxHealth;
        forceBar = maxForceBar;
        SoundManager.Instance.playMusic(SoundManager.Sound.dungeonMusic);
    }

    void quitGame()
    {
        Application.Quit();
    }

    // Update is called once per frame
    void Update()
    {


    }

    /// <summary>
    /// Applies the paused flag to Time.timeScale. Callers set the flag first. A time scale of 0
    /// also halts WaitForSeconds coroutines and deltaTime-based motion.
    /// </summary>
    void pause()
    {
        if (paused)
        {
            Time.timeScale = 0f;
        }
        else
        {
            Time.timeScale = 1f;
        }
    }

    public bool getPaused()
    {   
        return paused;
    }

    public void activateSense(float factor, float time)
    {
        // Fire rates are divided just like speeds. With factor 3.5, an enemy speed of 7 becomes 2.
        enemySpeed /= factor;
        enemyBulletSpeed /= factor;
        bulletSpeed /= factor;
        enemyFireRate /= factor;
        playerSpeed /= factor;
        playerFireRate /= factor;

        // Only projectiles that exist now are slowed directly; later ones read the already divided
        // bullet speeds.
        GameObject[] eProj = GameObject.FindGameObjectsWithTag("EnemyProjectile");
        GameObject[] pProj = GameObject.FindGameObjectsWithTag("Projectile");

        foreach(GameObject projectile in eProj)
        {
            projectile.GetComponent<Rigidbody2D>().velocity = projectile.GetComponent<Rigidbody2D>().velocity / factor;
        }

        foreach (GameObject projectile in pProj)
        {
            projectile.GetComponent<Rigidbody2D>().velocity = projectile.GetComponent<Rigidbody2D>().velocity / factor;
        }

        StartCoroutine(deactivateSense(factor, time));
    }
    /// <summary>
    /// Multiplies by the same factor it was given. Projectiles spawned during the slow are sped up
    /// here as well.
    /// </summary>
    IEnumerator deactivateSense(float factor, float time)
    {
        yield return new WaitForSeconds(time);
        enemySpeed *= factor;
        enemyBulletSpeed *= factor;
        bulletSpeed *= factor;
        enemyFireRate *= factor;
        playerSpeed *= factor;
        playerFireRate *= factor;

        GameObject[] eProj = GameObject.FindGameObjectsWithTag("EnemyProjectile");
        GameObject[] pProj = GameObject.FindGameObjectsWithTag("Projectile");

        foreach (GameObject projectile in eProj)
        {
            projectile.GetComponent<Rigidbody2D>().velocity = projectile.GetComponent<Rigidbody2D>().velocity * factor;
        }

        foreach (GameObject projectile in pProj)
        {
            projectile.GetComponent<Rigidbody2D>().velocity = projectile.GetComponent<Rigidbody2D>().velocity * factor;
        }
    }

    public bool onBossFloor()
    {
        // Exact match, so only that one floor counts.
        return floor == bossFloor;
    }

    // Gets

    public GameObject[] getEnemyPrefabs()
    {
        return enemyPrefabs;
    }

    public float getBarrelSpawnFactor()
    {
        return barrelSpawnFactor;
    }

    public float getEnemySpawnFactor()
    {
        return enemySpawnFactor;
    }

    public float getEnemySpread()
    {
        return enemySpread;
    }
    public float getEnemyFireRate()
    {
        return enemyFireRate;
    }
    public float getBulletSpeed()
    {
        return bulletSpeed;
    }

    public float getEnemyBulletSpeed()
    {
        return enemyBulletSpeed;
    }

    public float getEnemySight()
    {
        return enemySight;
    }

    public float getEnemySpeed()
    {
        return enemySpeed;
    }

    public float getPlayerSpeed()
    {
        return playerSpeed;
    }

    public float getPlayerFireRate()
    {
        return playerFireRate;
    }

    public int getPlayerHealth()
    {
        return playerHealth;
    }

    public int getMaxPlayerHealth()
    {
        return maxHealth;
    }

    public float getForceBar()
    {
        return forceBar;
    }

    public float getMaxForceBar()
    {
        return maxForceBar;
    }

    public float getFloor()
    {
        return floor;
    }

    public Tile getExitTile()
    {
        return exitTile;
    }

    public Tile getFloorTile()
    {
        return floorTile;
    }

    public Tile getWallTile()
    {
        return wallTile;
    }

    public Tile getMinimapTile()
    {
        return minimapTile;
    }

    public Tile getExitMinimapTile()
    {
        return exitMinimapTile;
    }

    public Font getFont()
    {
        return font;
    }

    public int getMaxRooms()
    {
        return maxRooms;
    }

    public void setMaxRoomsReached(bool newBool)
    {
        maxRoomsReached = newBool;
    }

    public bool getMaxRoomsReached()
    {
        return maxRoomsReached;
    }

    public bool useForce(float amount)
    {
        // All or nothing: with 5 in the bar and a cost of 10, it returns false, leaves 5 and
        // flashes the bar.
        if (forceBar < amount)
        {
            blinkBar();
            return false;
        }
        else
        {
            forceBar -= amount;
            return true;
        }
    }

    public void restoreForce(float amount)
    {
        forceBar += amount;
        if (forceBar > maxForceBar)
        {
            forceBar = maxForceBar;
        }
    }

    void blinkBar()
    {
        // Looks up the UI object by name on every failed charge.
        GameObject bar = GameObject.Find("ForceBar");
        bar.GetComponent<ForceBar>().flashRed();
    }
    public void takeDamage()
    {
        // Each hit removes exactly one point; hits are ignored while invincible.
        if (!isInvinc)
        {
            playerHealth--;

            SoundManager.Instance.playSound(SoundManager.Sound.playerHit, GameObject.Find("hero1").transform.position);

            // Health falls by one from maxHealth, so it reaches 0 exactly. Death skips the shake
            // and the invincibility frames.
            if (playerHealth == 0)
            {
                die();
                return;
            }


            ScreenShake.Instance.shake(2f, 0.3f);

            StartCoroutine(invincible(1.5f));
        }
    }

    public void getHealed(int amount)
    {
        playerHealth += amount;
        if (playerHealth > maxHealth)
        {
            playerHealth = maxHealth;
        }
    }

    /// <summary>
    /// Toggles the hero sprite's alpha every 0.1 s for the given time. It does not turn the sprite
    /// visible while the player is vanished. At the end it leaves the sprite fully opaque.
    /// </summary>
    IEnumerator invincible(float time)
    {
        float currTime = 0;
        isInvinc = true;
        float interval = 0.1f;
        SpriteRenderer player = GameObject.Find("hero1").GetComponent<SpriteRenderer>();
        Color newColor = player.color;
        float nextInterval = 0f;
        while (currTime < time)
        {
            currTime += Time.deltaTime;
            if (currTime > nextInterval)
            {
                nextInterval = currTime + interval;
                if (newColor.a == 0f && !GameObject.Find("hero1").GetComponent<PlayerController>().isVanished())
                {
                    newColor.a = 1f;
                }
                else
                {
                    newColor.a = 0f;
                }
                player.color = newColor;
            }
            yield return null;
        }
        newColor.a = 1f;
        player.color = newColor;
        isInvinc = false;
    }

    public void nextFloor()
    {
        paused = true;
        pause();
        GameObject.Find("FadeScreen").GetComponent<FadeScreen>().fadeScreen(1, 0.5f, "NEXT");
    }

    public void actuallyNextFloor()
    {
        paused = false;
        pause();
        floor++;
        // Cleared so the new floor starts with the player able to take hits.
        isInvinc = false;
        // Reloading the same scene runs the new copy's Awake, which triggers loadFloor on this
        // instance.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    void loadFloor()
    {
        paused = true;
        pause();
        GameObject.Find("FadeScreen").GetComponent<FadeScreen>().fadeScreen(0f, 1, "LOAD");
    }

    public void actuallyLoadFloor()
    {
        paused = false;
        pause();
        // Raises the spawn factor by 20% per load, capped at 1: 0.5 becomes 0.6, then 0.72. The
        // first load counts as well.
        enemySpawnFactor = Mathf.Clamp01(enemySpawnFactor *  1.2f);
    }

    void die()
    {
        paused = true;
        pause();
        GameObject.Find("FadeScreen").GetComponent<FadeScreen>().fadeScreen(1, 1.5f, "DEATH");
    }

    public void actuallyDie()
    {
        paused = false;
        pause();
        // Removes the persistent object so the next run creates a LevelInfo with fresh values.
        Destroy(Instance.gameObject);
        Destroy(gameObject);

        // Loads the scene after the game in build order; RespawnNav steps back one index to
        // replay.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
        SoundManager.Instance.stopMusic();
    }

}

/*
 * Fires the player's weapon on a Fire1 press, at a rate limited by the fire rate from LevelInfo.
 * Each shot takes a bullet from the pool with random angular spread and plays a short muzzle
 * effect, an animation and a sound.
 */
using UnityEngine;

public class Shooting : MonoBehaviour
{
    public Transform firePoint;
    public GameObject bulletPrefab;

    [SerializeField]
    private GameObject blasterEffectPrefab;

    private PlayerController playerController;
    private LevelInfo levelInfo;

    private Animator blasterAnimator;

    [Range(0f, 1f)]
    public float spread;

    private float nextFireTime;

    private BulletPool bulletPool;
    // Start is called before the first frame update
    void Start()
    {
        bulletPool = BulletPool.Instance;

        playerController = GetComponent<PlayerController>();
        levelInfo = LevelInfo.Instance;

        blasterAnimator = transform.Find("FireObject").Find("Weapon").GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        if (levelInfo.getPaused() || !playerController.isMobile())
        {
            return;
        }
        // Only fresh presses fire. The cooldown is 1 / fire rate, so a rate of 4 allows one shot
        // every 0.25 seconds.
        if (Time.time >= nextFireTime)
        {
            if (Input.GetButtonDown("Fire1"))
            {
                shoot();
                nextFireTime = Time.time + 1 / levelInfo.getPlayerFireRate();
            }
        }
    }

    void shoot()
    {
        spread = Mathf.Clamp01(spread);

        // Spread scales a random offset between -45 and 45 degrees; spread 0.2 gives up to 9
        // degrees either side.
        float randomSpread = (Random.value - 0.5f) * spread * 90f;

        Quaternion rotation = new Quaternion();
        rotation.eulerAngles = firePoint.eulerAngles + new Vector3(0, 0, randomSpread);
        
        bulletPool.spawnFromPool("PlayerBullet", firePoint.position, levelInfo.getBulletSpeed(), rotation);

        GameObject effect = Instantiate(blasterEffectPrefab, firePoint.position, firePoint.rotation);
        effect.transform.Rotate(new Vector3(0, 0, 90));
        // The effect is turned 90 degrees, nudged 0.1 back along its up and 0.1 along its right,
        // and destroyed after 0.15 seconds.
        effect.transform.position += effect.transform.up * -0.1f + effect.transform.right * 0.1f;
        Destroy(effect, 0.15f);
        blasterAnimator.Play("blaster");
        SoundManager.Instance.playSound(SoundManager.Sound.laser, playerController.getPlayerPos());
    }
}

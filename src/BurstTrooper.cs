/*
 * Defines an enemy that fires three-round bursts instead of single shots. The inherited
 * chaseAction schedules shoot, and shoot starts a coroutine that spaces the three bullets over
 * time. Each bullet gets its own spread and muzzle flash, matching the base shot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BurstTrooper : Enemy
{
    protected override void setIndValues()
    {
        indSight = 1f;
        indHealth = 5;
        indSpeed = 1f;
        indFireRate = 1.5f;
        indSpread = 0.1f;

        weaponName = "burst";
    }

    protected override void shoot()
    {
        // At a level fire rate of 1 the gap is 0.1 s, including a wait before the first bullet, so
        // a burst lasts 0.3 s. The next burst is scheduled 1/1.5 s after the call.
        StartCoroutine(burstFire(3, 0.1f / levelInfo.getEnemyFireRate()));
    }

    IEnumerator burstFire(int bullets, float time) {
        for(int i = 0; i < bullets; i++) {
            yield return new WaitForSeconds(time);
            float spreadRad = Mathf.Clamp01(levelInfo.getEnemySpread()) * indSpread;
            // With the level spread at 1 or more and indSpread 0.1, each bullet deviates by at
            // most ±4.5 degrees.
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
    }
}

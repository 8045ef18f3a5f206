/*
 * Defines a melee enemy that swaps the base class's ranged shot for a short-range swing and
 * reworks patrol and chase movement. setIndValues feeds the multipliers that Enemy.Start reads.
 * The inherited Update state machine then calls patrolAction and chaseAction each frame with a
 * raycast toward the player. The trooper closes in at three times the level's enemy speed and
 * swings only when the player is within 2 units and in direct line of sight.
 */
using UnityEngine;

public class BatonTrooper : Enemy
{
    protected override void setIndValues()
    {
        indFireRate = 1f;
        indSight = 1.5f;
        indSpeed = 3f;
        indHealth = 7;
        
        weaponName = "baton";
    }

    protected override void shoot()
    {
        // Every collider tagged Player within 0.5 units of the fire point takes one hit per swing;
        // walls do not block the swing.
        foreach (var hitCollider in Physics2D.OverlapCircleAll(aimObject.position, 0.5f))
        {
            if(hitCollider.gameObject.tag == "Player") {
                hitCollider.gameObject.GetComponent<PlayerController>().getHit();
            }
        }
        blasterAnimator.Play(weaponName);
        SoundManager.Instance.playSound(SoundManager.Sound.batonSwing);
    }

    protected override void patrolAction(RaycastHit2D sight) {
        if (Time.time > patrolTime) {
            float patrolDur = Random.Range(2f, 7f);
            patrolTime = Time.time + patrolDur;
            // Random.Range with int bounds excludes the upper bound, so each axis is -1, 0 or 1;
            // (0,0) stays zero after Normalize, the velocity check below then resets patrolTime
            // and a new direction is drawn next frame.
            patrolDir = new Vector2(Random.Range(-1, 2), Random.Range(-1, 2));
            patrolDir.Normalize();
            angle = Mathf.Atan2(patrolDir.y, patrolDir.x) * Mathf.Rad2Deg - 90f;
            changeFaceDir(angle);
            enemy.velocity = new Vector2(patrolDir.x * levelInfo.getEnemySpeed(), patrolDir.y * levelInfo.getEnemySpeed());
        }

        // Unlike the base version, patrol speed is not multiplied by indSpeed, so the threshold is
        // 70% of the plain level speed; a blocked trooper falls under it and picks a new heading.
        if (enemy.velocity.magnitude < levelInfo.getEnemySpeed() * 0.7f) {
            patrolTime = 0;
        } else {
            enemy.velocity = new Vector2(patrolDir.x * levelInfo.getEnemySpeed(), patrolDir.y * levelInfo.getEnemySpeed());
        }

        if (sight.collider != null && sight.collider.gameObject.tag == "Player" && sight.distance <= enemySight * indSight) {
            state = "ALERT";
            nextAlertTime = alertTime + Time.time;
            GameObject waitIcon = Instantiate(alertEffectPrefab, enemy.position, Quaternion.identity);
            waitIcon.transform.SetParent(transform);
            waitIcon.transform.position += new Vector3(0f, 1f, 0f);
            Destroy(waitIcon, 1f);

        }
    }

    protected override void chaseAction(RaycastHit2D sight) {
        changeFaceDir(angle);
        // With indSight 1.5 the chase drops back to PATROL beyond 2.7 times the level sight range.
        if (sight.distance > enemySight * 1.8f * indSight) {
            state = "PATROL";
        }
        // The cooldown uses only the level fire rate, so at a level rate of 1 the trooper swings
        // at most once per second.
        if (Time.time >= nextFireTime && sight.distance < 2f && sight.collider != null && sight.collider.gameObject.tag == "Player") {
            shoot();
            nextFireTime = Time.time + 1 / levelInfo.getEnemyFireRate();
        }
        if (sight.collider != null && sight.collider.gameObject.tag == "Map") {
            state = "ALERT";
            nextAlertTime = alertTime + Time.time;
        }

        lookDir.Normalize();
        enemy.velocity = new Vector2(lookDir.x * levelInfo.getEnemySpeed(), lookDir.y * levelInfo.getEnemySpeed()) * indSpeed;
    }
}

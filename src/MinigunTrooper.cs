/*
 * Defines a slow, fragile-sighted enemy that fires five times the base rate with wide spread (up
 * to ±90 degrees) and has 6 health.
 */
using UnityEngine;

public class MinigunTrooper : Enemy
{
    protected override void setIndValues()
    {
        indFireRate = 5f;
        indSight = 0.8f;
        indSpeed = 0.7f;
        indHealth = 6;
        indSpread = 2f;
        weaponName = "minigun";
    }
}

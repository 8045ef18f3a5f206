/*
 * Defines the baseline enemy: multipliers of 1, 3 health, and no spread since indSpread stays 0.
 */
using UnityEngine;

public class Trooper : Enemy
{
    protected override void setIndValues() {
        indFireRate = 1f;
        indSight = 1f;
        indSpeed = 1f;
        indHealth = 3;
        weaponName = "blaster";
    }
}

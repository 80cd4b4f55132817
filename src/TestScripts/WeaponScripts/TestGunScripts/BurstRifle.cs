/*
 * Three-round burst gun: one press fires at once and schedules two more Fire calls 0.1 s apart,
 * and fireRate 0.5 gates the next press.
 */
using Photon.Pun;
using UnityEngine;

public class BurstRifle : WeaponClass
{
    float bulletDelay;

    public override void Start()
    {
        base.Start();
        attackStyle = AttackType.single;
        maxClipSize = 33;
        currentAmmo = 33;
        reserveAmmo = 99;
        damage = 30;
        fireRate = 0.5f;
        reloadDuration = 1.5f;
        range = 100f;
        bulletDelay = 0.1f;
    }


    public override void Update()
    {
        base.Update();

        if (Input.GetKeyDown(KeyCode.Mouse0) && attackDelay <= 0)
        {
            Fire();
            // Each delayed shot passes through all of Fire's checks, so it uses ammo, resets
            // attackDelay and is skipped if a reload has started.
            Invoke("Fire", bulletDelay);
            Invoke("Fire", bulletDelay + bulletDelay);
        }
    }
    
    void Shoot()
    {
        Fire();
    }

}

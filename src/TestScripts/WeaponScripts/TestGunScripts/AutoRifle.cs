/*
 * Automatic gun: Start sets its stats after base.Start, and Update fires on every frame the button
 * is held once attackDelay has expired, which is about one shot every 0.15 s.
 */
using Photon.Pun;
using UnityEngine;

public class AutoRifle : WeaponClass
{
    public override void Start()
    {
        base.Start();
        attackStyle = AttackType.auto;
        maxClipSize = 30;
        currentAmmo = 30;
        reserveAmmo = 90;
        damage = 20;
        fireRate = 0.15f;
        reloadDuration = 1.5f;
        range = 50f;
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();

        if (Input.GetKey(KeyCode.Mouse0) && attackDelay <= 0)
        {
            Fire();
        }
    }
}

/*
 * Semi-automatic gun: Start sets its stats after base.Start, and Update fires once per new press
 * of the button, no more often than every 0.3 s.
 */
using UnityEngine;

public class SemiRifle : WeaponClass
{
    public override void Start()
    {
        base.Start();
        attackStyle = AttackType.single;
        maxClipSize = 20;
        currentAmmo = 20;
        reserveAmmo = 100;
        damage = 30;
        fireRate = 0.3f;
        reloadDuration = 1.5f;
        range = 100f;
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();

        if (Input.GetKeyDown(KeyCode.Mouse0) && attackDelay <= 0)
        {
            Fire();
        }

    }
}

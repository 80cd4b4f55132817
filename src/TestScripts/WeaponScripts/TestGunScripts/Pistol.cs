using Photon.Pun;
using UnityEngine;

public class Pistol : WeaponClass
{
    // Start is called before the first frame update
    public override void Start()
    {
        base.Start();
        attackStyle = AttackType.single;
        maxClipSize = 12;
        currentAmmo = 12;
        reserveAmmo = 48;
        damage = 15;
        fireRate = 0.25f;
        reloadDuration = 1.5f;
        range = 50f;

    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();

        // GetKeyDown needs a fresh click for each shot, and attackDelay still caps the rate at one
        // shot per 0.25 s.
        if (Input.GetKeyDown(KeyCode.Mouse0) && attackDelay <= 0)
        {
            Fire();
        }

    }
}

/*
 * Switches the player between four guns with keys 1 to 4. Pressing the key of the gun already out
 * puts it away. Pressing any other key hides every model and disables every gun component, then
 * enables the chosen component, or adds it first and gives it its sounds. Components are added to
 * this GameObject the first time they are chosen and kept afterwards, so their ammo and state
 * survive being put away. The animator's hasWeapon integer is 0 for no gun, 1 for the pistol and 2
 * for each rifle.
 */
using UnityEngine;

public class WeaponManager : MonoBehaviour
{
    /// <summary>
    /// Each stays null until its gun is first chosen.
    /// </summary>
    private AutoRifle autoRifle;
    private Pistol pistol;
    private SemiRifle semiRifle;
    private BurstRifle burstRifle;

    private Animator anim;

    /// <summary>
    /// Which gun is out; none means empty hands.
    /// </summary>
    public WeaponList currentWeapon;

    /// <summary>
    /// All three arrays share this order, which the indices below rely on: pistol 0, auto rifle 1,
    /// semi rifle 2, burst rifle 3.
    /// </summary>
    [Tooltip("0 = Pistol\n1 = Auto Rifle\n2 = Semi-Auto Rifle\n3 = Burst Rifle")]
    public GameObject[] weaponModels;

    [Tooltip("0 = Pistol\n1 = Auto Rifle\n2 = Semi-Auto Rifle\n3 = Burst Rifle")]
    public AudioClip[] weaponAttacks;

    [Tooltip("0 = Pistol\n1 = Auto Rifle\n2 = Semi-Auto Rifle\n3 = Burst Rifle")]
    public AudioClip[] weaponReloads;

    public AudioClip emptySound;

    public enum WeaponList
    {
        none, pistol, autoRifle, semiRifle, burstRifle
    }
    
    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        // The put-away path disables only this gun and its model, without calling
        // DisableAllWeapons.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            if (currentWeapon == WeaponList.pistol)
            {
                currentWeapon = WeaponList.none;
                anim.SetInteger("hasWeapon", 0);
                pistol.enabled = false;
                weaponModels[0].SetActive(false);
            }
            else
            {
                DisableAllWeapons();

                // A new Pistol runs its own Start later, after the sounds below are assigned here.
                if (!pistol)
                {
                    pistol = this.gameObject.AddComponent<Pistol>();
                    pistol.attackSound = weaponAttacks[0];
                    pistol.reloadSound = weaponReloads[0];
                    pistol.emptySound = emptySound;
                }
                else
                {
                    pistol.enabled = true;
                }

                anim.SetInteger("hasWeapon", 1);
                currentWeapon = WeaponList.pistol;
                weaponModels[0].SetActive(true);
            }
        }

        // Same pattern for the auto rifle, at array index 1.
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            if (currentWeapon == WeaponList.autoRifle)
            {
                currentWeapon = WeaponList.none;
                anim.SetInteger("hasWeapon", 0);
                autoRifle.enabled = false;
                weaponModels[1].SetActive(false);
            }
            else
            {
                DisableAllWeapons();

                if (!autoRifle)
                {
                    autoRifle = this.gameObject.AddComponent<AutoRifle>();
                    autoRifle.attackSound = weaponAttacks[1];
                    autoRifle.reloadSound = weaponReloads[1];
                    autoRifle.emptySound = emptySound;
                }
                else
                {
                    autoRifle.enabled = true;
                }

                anim.SetInteger("hasWeapon", 2);
                currentWeapon = WeaponList.autoRifle;
                weaponModels[1].SetActive(true);
            }
        }

        // Same pattern for the semi rifle, at array index 2.
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            if (currentWeapon == WeaponList.semiRifle)
            {
                currentWeapon = WeaponList.none;
                anim.SetInteger("hasWeapon", 0);
                semiRifle.enabled = false;
                weaponModels[2].SetActive(false);
            }
            else
            {
                DisableAllWeapons();

                if (!semiRifle)
                {
                    semiRifle = this.gameObject.AddComponent<SemiRifle>();
                    semiRifle.attackSound = weaponAttacks[2];
                    semiRifle.reloadSound = weaponReloads[2];
                    semiRifle.emptySound = emptySound;
                }
                else
                {
                    semiRifle.enabled = true;
                }

                // Every rifle shares hasWeapon 2.
                anim.SetInteger("hasWeapon", 2);
                currentWeapon = WeaponList.semiRifle;
                weaponModels[2].SetActive(true);
            }
        }

        // Same pattern for the burst rifle, at array index 3.
        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            if (currentWeapon == WeaponList.burstRifle)
            {
                currentWeapon = WeaponList.none;
                anim.SetInteger("hasWeapon", 0);
                burstRifle.enabled = false;
                weaponModels[3].SetActive(false);
            }
            else
            {
                DisableAllWeapons();

                if (!burstRifle)
                {
                    burstRifle = this.gameObject.AddComponent<BurstRifle>();
                    burstRifle.attackSound = weaponAttacks[3];
                    burstRifle.reloadSound = weaponReloads[3];
                    burstRifle.emptySound = emptySound;
                }
                else
                {
                    burstRifle.enabled = true;
                }

                anim.SetInteger("hasWeapon", 2);
                currentWeapon = WeaponList.burstRifle;
                weaponModels[3].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Every entry of weaponModels must be assigned. The gun components are checked first because
    /// any of them may not exist yet.
    /// </summary>
    private void DisableAllWeapons()
    {
        foreach (GameObject model in weaponModels)
        {
            model.SetActive(false);
        }

        if (pistol)
        {
            pistol.enabled = false;
        }

        if (autoRifle)
        {
            autoRifle.enabled = false;
        }

        if (semiRifle)
        {
            semiRifle.enabled = false;
        }

        if (burstRifle)
        {
            burstRifle.enabled = false;
        }
    }
}

/*
 * Shared base for the hitscan guns. Subclasses call base.Start and base.Update, set their own
 * stats, and decide when to call Fire. Fire checks the reload state and ammo, then casts a ray
 * from the player's camera and sends a damage RPC, scaled by the hit part's multiplier, to that
 * body part's owner. StartReload moves ammo from the reserve into the clip at once and blocks Fire
 * until StopReload runs after reloadDuration.
 */
using UnityEngine;
using Photon.Pun;
using PelriVio.USK.Scripts;

public abstract class WeaponClass : MonoBehaviour
{
    //Gun Variables
    public enum AttackType { single, burst, auto}
    public AttackType attackStyle;
    public float fireRate;

    /// <summary>
    /// Seconds until the next shot is allowed. Fire sets it to fireRate and Update counts it down.
    /// </summary>
    public float attackDelay;

    public int damage;

    public AudioSource audSource;

    public AudioClip attackSound;
    public AudioClip reloadSound;
    public AudioClip emptySound;

    public float reloadDuration;

    public GameObject playerCam;
    public GameObject muzzleFlashPrefab;
    public GameObject muzzleFlashLocation;


    public int maxClipSize;
    public int currentAmmo;
    public int reserveAmmo;

    public float range;

    /// <summary>
    /// Filled by the Raycast in Fire and checked through its collider.
    /// </summary>
    RaycastHit hit;

    public PhotonView photonView;
    public TestPlayerController player;

    public Animator anim;

    public bool isReloading;

    // Start is called before the first frame update
    public virtual void Start()
    {
        photonView = GetComponent<PhotonView>();
        player = GetComponent<TestPlayerController>();
        anim = GetComponent<Animator>();

        // Needs a TestPlayerController on the same object; its camera is the origin of the ray.
        playerCam = player.thisCamera;

        audSource = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    public virtual void Update()
    {
        if (attackDelay > 0)
        {
            attackDelay -= Time.deltaTime;
        }

        // R is handled in the shared base, so any enabled gun reloads on it.
        if (Input.GetKeyDown(KeyCode.R))
        {
            StartReload();
        }
    }

    public void Fire()
    {

        if (isReloading)
        {
            return;
        }

        Debug.Log("Attempting to Shoot");

        if (currentAmmo == 0)
        {
            audSource.PlayOneShot(emptySound);
            return;
        }

        currentAmmo--;

        attackDelay = fireRate;

        anim.SetBool("isShooting", true);
        audSource.PlayOneShot(attackSound);

        // A ray of length range from the camera's position along its forward axis.
        Physics.Raycast(playerCam.transform.position, playerCam.transform.forward, out hit, range);


        if (hit.collider)
        {
            BodyPartCollider body = hit.collider.GetComponent<BodyPartCollider>();

            if (body)
            {

                PhotonView playerHitPhotonView = body.GetComponentInParent<PhotonView>();

                Debug.Log(photonView);

                // Damage is damage × damageMultiplayer, so 30 with a multiplier of 2 sends 60.
                // AllViaServer delivers it to every client, and the ViewID names the shooter.
                playerHitPhotonView.RPC("TakeDamage", RpcTarget.AllViaServer, damage * body.damageMultiplayer, photonView.ViewID);
            }
        }

        Invoke("CancelAnimation", 0.1f);
    }

    private void CancelAnimation()
    {
        anim.SetBool("isShooting", false);
    }

    public void StartReload()
    {
        // Tops up the clip from the reserve. For example, 12 of 30 with 90 in reserve gives 30 and
        // 72; with only 10 in reserve it gives 22 and 0.
        int ammoNeeded = maxClipSize - currentAmmo;

        if (reserveAmmo >= ammoNeeded)
        {
            reserveAmmo -= ammoNeeded;
            currentAmmo = maxClipSize;

        }
        else
        {
            currentAmmo += reserveAmmo;
            reserveAmmo = 0;
        }

        // Ammo is moved before the delay starts, so the clip is already refilled while isReloading
        // blocks Fire.
        isReloading = true;

        audSource.PlayOneShot(reloadSound);
        anim.SetBool("isReloading", true);

        Invoke("StopReload", reloadDuration);
    }

    public void StopReload()
    {
        isReloading = false;
        anim.SetBool("isReloading", false);

    }
}

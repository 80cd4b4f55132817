/*
 * Handles the local player's guns: input, ammo bookkeeping, firing, and the networked look and
 * sound of the equipped weapon. Update returns early unless this client owns the PhotonView and
 * the player is alive. Keys 1 and 2 equip or holster the pistol and rifle, and SetStats then sets
 * damage, fire delay, attack style and clip size for the new weapon. FireWeapon raycasts from
 * playerCam and sends TakeDamage to the PhotonView above the hit BodyPartCollider. Weapon
 * visibility and shot audio reach other clients through the SetRifleState, SetPistolState and
 * PlayWeaponAudio RPCs.
 */
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Serialization;

namespace PelriVio.USK.Scripts
{
    public class TestWeaponController : MonoBehaviour
    {
        public enum AttackStyle
        {
            None,
            Single,
            Burst,
            Auto,
        }

        public enum WeaponList {none,pistol,rifle,shotgun}

        //Attributes
        public AttackStyle attackStyle;
        
        public WeaponList weaponEquipped;

        public Camera playerCam;

        /// <summary>
        /// Filled by the raycast in FireWeapon; on a miss its collider is null.
        /// </summary>
        public RaycastHit hit;
        /// <summary>
        /// Last body part hit by FireWeapon; the DealDamage RPC reads it.
        /// </summary>
        private BodyPartCollider bodyPart;

        public float weaponAttackDelay;
        /// <summary>
        /// Counts down by Time.deltaTime in Update. Firing needs it at zero or below and resets it
        /// to weaponAttackDelay.
        /// </summary>
        public float weaponAttackTimer;
        public float damage;

        public Animator anim;

        /// <summary>
        /// ammoInClip and ammoReserve are the working values of the equipped weapon. The per-weapon
        /// fields below hold a weapon's values only while it is not equipped, and switching copies
        /// between the two sets.
        /// </summary>
        public int ammoInClip;
        public int rifleAmmoInClip;
        public int pistolAmmoInClip;
        public int maxClip;
        public int rifleReserve;
        public int pistolReserve;
        public int shotgunReserve;
        public int ammoReserve;
        public float reloadTime;

        public bool isReloading;
        /// <summary>
        /// Defaults to true, and while true SetStats zeroes damage after applying the weapon's
        /// stats.
        /// </summary>
        public bool extraController = true;

        //Weapon Objects
        public GameObject rifleObject;
        public GameObject pistolObject;
        public GameObject shotgunObject;

        //Audio
        AudioSource audSource;
        public AudioClip rifleShot;
        public AudioClip pistolShot;
        public AudioClip shotgunShot;
        public AudioClip rifleReload;
        public AudioClip pistolReload;
        public AudioClip shotgunReload;


        /// <summary>
        /// Pointed at the equipped weapon's flash object on each switch; FireWeapon and
        /// TurnOffFlash toggle it.
        /// </summary>
        public Transform muzzleFlashLocation;
        public GameObject muzzleFlashPrefab;
        public Transform rifleFlashLocation;
        public Transform pistolFlashLocation;
        public Transform shotgunFlashLocation;



        public TestUIManager ui;
        public TestPlayerController player;


        public PhotonView wepPhotonView;

        public string weaponName;

        // Start is called before the first frame update
        void Start()
        {
            wepPhotonView = GetComponent<PhotonView>();
            player = GetComponent<TestPlayerController>();
            audSource = GetComponent<AudioSource>();
            anim = GetComponent<Animator>();
            SetStats();
        }

        // Update is called once per frame
        void Update()
        {
            if (wepPhotonView.IsMine == false)
            {
                return;
            }

            if (player.isDead)
            {
                return;
            }

            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                // Pressing 1 with the pistol out holsters it: its working ammo goes back into the
                // pistol fields and the working values drop to zero.
                if (weaponEquipped == WeaponList.pistol)
                {
                    pistolReserve = ammoReserve;
                    pistolAmmoInClip = ammoInClip;
                    ammoInClip = 0;
                    ammoReserve = 0;
                    weaponEquipped = WeaponList.none;
                    anim.SetBool("hasPistol", false);
                    if (pistolObject)
                    {
                        wepPhotonView.RPC("SetPistolState", RpcTarget.AllBuffered, false);
                    }
                    
                }
                else
                {
                    // Only the rifle needs stashing here, because the keys equip only the pistol
                    // and the rifle.
                    switch (weaponEquipped)
                    {
                        case WeaponList.rifle:
                            rifleReserve = ammoReserve;
                            rifleAmmoInClip = ammoInClip;
                            break;
                    }

                    ammoReserve = pistolReserve;
                    ammoInClip = pistolAmmoInClip;

                    muzzleFlashLocation = pistolFlashLocation;

                    weaponEquipped = WeaponList.pistol;

                    anim.SetBool("hasPistol", true);
                    anim.SetBool("hasRifle", false);
                    
                    if (audSource)
                    {
                        audSource.clip = pistolShot;
                    }
                    
                    if (rifleObject != null)
                    {
                        // SetRifleState always sets the rifle shot clip, so it is sent before
                        // SetPistolState(true), which leaves the pistol clip in place on every
                        // client.
                        wepPhotonView.RPC("SetRifleState", RpcTarget.AllBuffered, false);
                    }

                    if (pistolObject)
                    {
                        wepPhotonView.RPC("SetPistolState", RpcTarget.AllBuffered, true);
                    }
                }

                // Runs after weaponEquipped changes, so the stats and the ammo display match the
                // new weapon or empty hands.
                SetStats();
            }


            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                if (weaponEquipped == WeaponList.rifle)
                {
                    rifleReserve = ammoReserve;
                    rifleAmmoInClip = ammoInClip;
                    ammoInClip = 0;
                    ammoReserve = 0;
                    weaponEquipped = WeaponList.none;
                    anim.SetBool("hasRifle", false);
                    if (rifleObject != null)
                    {
                        wepPhotonView.RPC("SetRifleState", RpcTarget.AllBuffered, false);
                    }
                }
                else
                {
                    switch (weaponEquipped)
                    {
                        case WeaponList.pistol:
                            pistolReserve = ammoReserve;
                            pistolAmmoInClip = ammoInClip;
                            break;
                    }

                    ammoReserve = rifleReserve;
                    ammoInClip = rifleAmmoInClip;

                    muzzleFlashLocation = rifleFlashLocation;

                    weaponEquipped = WeaponList.rifle;

                    anim.SetBool("hasRifle", true);
                    anim.SetBool("hasPistol", false);
                    if (rifleObject != null)
                    {
                        Debug.Log(rifleObject.GetPhotonView());
                        Debug.Log("Right Before RPC");
                        wepPhotonView.RPC("SetRifleState", RpcTarget.AllBuffered, true);
                        Debug.Log("Passed RPC");
                    }

                    if (audSource && pistolObject)
                    {
                        wepPhotonView.RPC("SetPistolState", RpcTarget.AllBuffered, false);
                    }
                }

                SetStats();
            }

            if (Input.GetKeyDown(KeyCode.R))
            {
                if (ammoInClip < maxClip)
                {
                    StartCoroutine(Reload());
                }
            }

            if (Input.GetKeyDown(KeyCode.E))
            {
                // The 999 goes into the working reserve of whatever is equipped and reaches that
                // weapon's stash on the next switch.
                ammoReserve = 999;
            }

            if (weaponAttackTimer > 0)
            {
                weaponAttackTimer -= Time.deltaTime;
            }


            // Auto fires on every frame the button is held once the timer runs out; the rifle's
            // 0.10 s delay allows about ten shots a second. Single needs a fresh press, and other
            // attack styles do not fire.
            if (attackStyle == AttackStyle.Auto)
            {
                if (Input.GetKey(KeyCode.Mouse0) && weaponAttackTimer <= 0)
                {
                    FireWeapon();
                }
            }

            if (attackStyle == AttackStyle.Single)
            {
                if (Input.GetKeyDown(KeyCode.Mouse0) && weaponAttackTimer <= 0)
                {
                    FireWeapon();
                }
            }

            if (Input.GetKeyUp(KeyCode.Mouse0))
            {
                anim.SetBool("isShooting", false);
            }
        }

        /// <summary>
        /// Checks run in order: a reload in progress blocks the shot, an empty clip starts a reload
        /// instead, and sprinting blocks it. Only after all three is a round spent and the delay
        /// timer set.
        /// </summary>
        void FireWeapon()
        {
            if (isReloading)
            {
                return;
            }

            if (ammoInClip <= 0)
            {
                StartCoroutine(Reload());
                return;
            }

            if (anim.GetBool("Sprint"))
            {
                return;
            }
            

            ammoInClip--;
            weaponAttackTimer = weaponAttackDelay;
            anim.SetBool("isShooting", true);

            //Play the shot sound of the equipped weapon on every client.
            wepPhotonView.RPC("PlayWeaponAudio", RpcTarget.All);

            
            muzzleFlashLocation.gameObject.SetActive(true);
            // The flash stays on for 0.1 seconds, and only on this client.
            Invoke("TurnOffFlash", 0.1f);
            
            ui.UpdateAmmo(ammoInClip, ammoReserve);

            // The ray runs 1000 units along the camera's forward direction, so shots land where
            // the camera looks.
            Physics.Raycast(playerCam.transform.position, playerCam.transform.forward, out hit, 1000);
            if (hit.collider)
            {
                //Very disgusting, but it works. Switches damage based on what body part is hit.
                bodyPart = hit.collider.gameObject.GetComponent<BodyPartCollider>();
                if (bodyPart)
                {
                    // Damage is scaled by the part's damageMultiplayer, and the shooter's ViewID
                    // lets TestHealth credit the kill. AllBufferedViaServer routes the call
                    // through the server to all clients and keeps it for late joiners.
                    bodyPart.GetComponentInParent<PhotonView>().RPC("TakeDamage", RpcTarget.AllBufferedViaServer, damage * bodyPart.damageMultiplayer, wepPhotonView.ViewID);
                }
            }
        }

        public void TurnOffFlash()
        {
            muzzleFlashLocation.gameObject.SetActive(false);
        }
        
        

        /// <summary>
        /// With an empty working reserve it only waits one frame. Otherwise isReloading blocks
        /// firing for reloadTime seconds, and then the clip is topped up from the reserve. Example:
        /// maxClip 30, clip 12 and reserve 50 give clip 30 and reserve 32; with reserve 10 the clip
        /// becomes 22 and the reserve 0.
        /// </summary>
        IEnumerator Reload()
        {
            if (ammoReserve > 0)
            {
                anim.SetBool("isReloading", true);
                isReloading = true;
                
                switch (weaponEquipped)
                {
                    case WeaponList.pistol:
                        if (audSource)
                        {
                            audSource.PlayOneShot(pistolReload);
                        }
                        break;
                    case WeaponList.rifle:
                        if (audSource)
                        {
                            audSource.PlayOneShot(rifleReload);
                        }
                        break;
                }
                
                yield return new WaitForSeconds(reloadTime);
                

                isReloading = false;
                anim.SetBool("isReloading", false);

                var spaceInClip = maxClip - ammoInClip;

                if (ammoReserve >= spaceInClip)
                {
                    ammoReserve -= spaceInClip;
                    ammoInClip = maxClip;
                }
                else
                {
                    ammoInClip += ammoReserve;
                    ammoReserve = 0;
                }

                ui.UpdateAmmo(ammoInClip, ammoReserve);
            }
            else
            {
                yield return null;
            }
        }

        void SetStats()
        {
            switch (weaponEquipped)
            {
                case WeaponList.none:
                    damage = 0;
                    weaponAttackDelay = 0;
                    attackStyle = AttackStyle.None;
                    maxClip = 0;
                    break;
                case WeaponList.pistol:
                    damage = 5;
                    weaponAttackDelay = 0.25f;
                    attackStyle = AttackStyle.Single;
                    maxClip = 12;
                    break;
                case WeaponList.rifle:
                    damage = 10;
                    weaponAttackDelay = 0.10f;
                    attackStyle = AttackStyle.Auto;
                    maxClip = 30;
                    break;
            }

            ui.UpdateAmmo(ammoInClip, ammoReserve);

            // Checked after the table, so it overrides every weapon's damage.
            if (extraController)
            {
                damage = 0f;
            }
        }

        /// <summary>
        /// Called after ItemPickUp adds to a per-weapon stash. The working reserve takes the stash
        /// value only if the stash is larger: a stash of 10 plus a pickup of 15 is 25, which
        /// replaces a working reserve of 20.
        /// </summary>
        public void AmmoGained()
        {
            switch (weaponEquipped)
            {
                case WeaponList.pistol:
                    if (pistolReserve > ammoReserve)
                    {
                        ammoReserve = pistolReserve;
                    }
                    break;
                case WeaponList.rifle:
                    if (rifleReserve > ammoReserve)
                    {
                        ammoReserve = rifleReserve;
                    }
                    break;
                
            }

            ui.UpdateAmmo(ammoInClip, ammoReserve);
        }



        /// <summary>
        /// Sent AllBuffered, so late joiners see the current weapon. It sets the rifle shot clip
        /// whether the rifle is being shown or hidden.
        /// </summary>
        [PunRPC]
        public void SetRifleState(bool state)
        {
            rifleObject.SetActive(state);
            audSource.clip = rifleShot;
            
        }

        [PunRPC]
        public void SetPistolState(bool state)
        {
            pistolObject.SetActive(state);
            // Hiding the pistol leaves the clip alone, so a rifle clip set just before it
            // survives.
            if (state)
            {
                audSource.clip = pistolShot;
            }
        }

        /// <summary>
        /// Plays whatever clip the state RPCs set last, so each client hears the equipped weapon's
        /// shot.
        /// </summary>
        [PunRPC]
        public void PlayWeaponAudio()
        {
            audSource.Play();
        }
        
        [PunRPC]
        public void PlayReloadAudio(AudioClip soundToPlay)
        {
            audSource.PlayOneShot(soundToPlay);
        }
        
        /// <summary>
        /// Works on the body part last hit on this client and on this controller's damage field. At
        /// zero or below it plays Death, counts a kill for this player and destroys the component
        /// that hp refers to.
        /// </summary>
        [PunRPC]
        public void DealDamage(float damageDealt, PhotonView view)
        {
            bodyPart.hp.health -= damage* bodyPart.damageMultiplayer;


            
            if (bodyPart.hp.health <= 0)
            {
                bodyPart.hp.anim.SetBool("Death", true);
                player.kills++;
                Destroy(bodyPart.hp);
                
                
            }
        }

        /// <summary>
        /// Local variant: subtracts the scaled damage from the given part's health and returns what
        /// remains, with no death handling.
        /// </summary>
        public float DealDamage(BodyPartCollider bodyPart)
        {
            bodyPart.hp.health -= damage * bodyPart.damageMultiplayer;
            return bodyPart.hp.health;
        }
    }
}

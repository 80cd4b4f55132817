/*
 * Drives a networked caster's element and its two spell slots, one projectile and one defensive
 * prefab per element, which six-way switches copy into projectileToCast and defensiveToCast. Start
 * fills both slots from the element set in the Inspector. Update counts down the cooldowns, and on
 * the owning client it also cycles the element with keys 1 and 2 and starts casts on left and
 * right click. A projectile cast happens in two steps: the click sets the cooldown and the
 * animation, and StopCasting, run by Invoke after the element's cast time, spawns the network
 * object. Each spawned spell is linked back to this component on every client by a buffered RPC
 * that carries its view ID.
 */
using Photon.Pun;
using UnityEngine;
using PelriVio.USK.Scripts;

public class SpellCasting : MonoBehaviour
{
    /// <summary>
    /// Six elements. Each switch below maps each of them to its own projectile prefab, defensive
    /// prefab and cast time.
    /// </summary>
    public enum SpellElement
    {
        fire,
        earth,
        air,
        water,
        ice,
        electric
    }

    /// <summary>
    /// The current element. Its Inspector value picks the starting slots in Start, and Update and
    /// SetElement then change it together with both slots.
    /// </summary>
    public SpellElement chosenSpellElement; 

    /// <summary>
    /// Per-element prefabs and cast times. The prefabs are spawned by name through
    /// PhotonNetwork.Instantiate, so each name must be a prefab Photon can load. The cast time is
    /// both the delay before the projectile spawns and the cooldown set at the click.
    /// </summary>
    public GameObject fireProjectile;
    public GameObject fireDefensive;
    public float fireCastTime;
    public GameObject earthProjectile;
    public GameObject earthDefensive;
    public float earthCastTime;
    public GameObject airProjectile;
    public GameObject airDefenseive;
    public float airCastTime;
    public GameObject waterProjectile;
    public GameObject waterDefensive;
    public float waterCastTime;
    public GameObject iceProjectile;
    public GameObject iceDefensive;
    public float iceCastTime;
    public GameObject electricProjectile;
    public GameObject electricDefensive;
    public float electricCastTime;

    /// <summary>
    /// The prefabs the next casts will spawn. Every place that writes chosenSpellElement also
    /// writes these two, so they stay matched to it.
    /// </summary>
    public GameObject projectileToCast;
    public GameObject defensiveToCast;

    public Transform spellSpawnLocation;

    /// <summary>
    /// Replaced in Start by the TestPlayerController on the same object. SpellProjectile reads its
    /// photonView to name the attacker in its damage RPC.
    /// </summary>
    public TestPlayerController player;
    private PhotonView photonView;

    /// <summary>
    /// Cooldowns in seconds, counted down in Update. A cast is allowed when its timer is at or
    /// below zero. SpellProjectile.Start also writes projectileWait on its caster.
    /// </summary>
    public float projectileWait;
    public float defensiveWait;

    private Animator anim;

    void Start()
    {
        anim = GetComponent<Animator>();
        player = GetComponent<TestPlayerController>();

        // A value outside the enum matches no case, so both slots keep whatever they already held.
        switch (chosenSpellElement)
        {
            case SpellElement.air:
                projectileToCast = airProjectile;
                defensiveToCast = airDefenseive;
                break;
            case SpellElement.earth:
                projectileToCast = earthProjectile;
                defensiveToCast = earthDefensive;
                break;
            case SpellElement.fire:
                projectileToCast = fireProjectile;
                defensiveToCast = fireDefensive;
                break;
            case SpellElement.water:
                projectileToCast = waterProjectile;
                defensiveToCast = waterDefensive;
                break;
            case SpellElement.ice:
                projectileToCast = iceProjectile;
                defensiveToCast = iceDefensive;
                break;
            case SpellElement.electric:
                projectileToCast = electricProjectile;
                defensiveToCast = electricDefensive;
                break;
        }

        // Update reads photonView.IsMine every frame, so this must be set before the first Update;
        // Unity runs Start first.
        photonView = GetComponent<PhotonView>();
    }

    void Update()
    {
        // Both timers tick on every client, not only the owner. They stop slightly below zero
        // instead of being clamped, which the <= 0 checks accept.
        if (projectileWait > 0)
        {
            projectileWait -= Time.deltaTime;
        }

        if (defensiveWait > 0)
        {
            defensiveWait -= Time.deltaTime;
        }

        // Input, spawning and RPC sending run on the owning client only. Other copies of this
        // player just tick their timers and receive the buffered RPCs.
        if (photonView.IsMine)
        {

            // Key 1 steps one place through air → electric → ice → earth → fire → water → air, the
            // reverse of key 2. For example, fire becomes water and water becomes air.
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                switch (chosenSpellElement)
                {
                    case SpellElement.air:
                        projectileToCast = electricProjectile;
                        defensiveToCast = electricDefensive;
                        chosenSpellElement = SpellElement.electric;
                        break;
                    case SpellElement.earth:
                        projectileToCast = fireProjectile;
                        defensiveToCast = fireDefensive;
                        chosenSpellElement = SpellElement.fire;
                        break;
                    case SpellElement.fire:
                        projectileToCast = waterProjectile;
                        defensiveToCast = waterDefensive;
                        chosenSpellElement = SpellElement.water;
                        break;
                    case SpellElement.water:
                        projectileToCast = airProjectile;
                        defensiveToCast = airDefenseive;
                        chosenSpellElement = SpellElement.air;
                        break;
                    case SpellElement.ice:
                        projectileToCast = earthProjectile;
                        defensiveToCast = earthDefensive;
                        chosenSpellElement = SpellElement.earth;
                        break;
                    case SpellElement.electric:
                        projectileToCast = iceProjectile;
                        defensiveToCast = iceDefensive;
                        chosenSpellElement = SpellElement.ice;
                        break;

                }
            }


            // Key 2 steps the other way: air → water → fire → earth → ice → electric → air. If
            // keys 1 and 2 both go down in the same frame, the two steps cancel out.
            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                switch (chosenSpellElement)
                {
                    case SpellElement.air:
                        projectileToCast = waterProjectile;
                        defensiveToCast = waterDefensive;
                        chosenSpellElement = SpellElement.water;
                        break;
                    case SpellElement.water:
                        projectileToCast = fireProjectile;
                        defensiveToCast = fireDefensive;
                        chosenSpellElement = SpellElement.fire;
                        break;
                    case SpellElement.fire:
                        projectileToCast = earthProjectile;
                        defensiveToCast = earthDefensive;
                        chosenSpellElement = SpellElement.earth;
                        break;
                    case SpellElement.earth:
                        projectileToCast = iceProjectile;
                        defensiveToCast = iceDefensive;
                        chosenSpellElement = SpellElement.ice;
                        break;
                    case SpellElement.ice:
                        projectileToCast = electricProjectile;
                        defensiveToCast = electricDefensive;
                        chosenSpellElement = SpellElement.electric;
                        break;
                    case SpellElement.electric:
                        projectileToCast = airProjectile;
                        defensiveToCast = airDefenseive;
                        chosenSpellElement = SpellElement.air;
                        break;

                }
            }

            // Left click starts a projectile cast: the animation flag goes on now and the
            // projectile spawns later. For example, fireCastTime 0.8 blocks further clicks and
            // spawns the projectile after 0.8 s. Once that projectile's Start runs, it sets
            // projectileWait again to its own timeBetweenCasts.
            if (Input.GetKeyDown(KeyCode.Mouse0) && projectileWait <= 0)
            {
                anim.SetBool("isCasting", true);

                switch (chosenSpellElement)
                {

                    case SpellElement.air:
                        projectileWait = airCastTime;
                        // Invoke finds the method by its name string, so renaming StopCasting
                        // means it is no longer called.
                        Invoke("StopCasting", airCastTime);
                        break;
                    case SpellElement.earth:
                        projectileWait = earthCastTime;
                        Invoke("StopCasting", earthCastTime);
                        break;
                    case SpellElement.fire:
                        projectileWait = fireCastTime;
                        Invoke("StopCasting", fireCastTime);
                        break;
                    case SpellElement.water:
                        projectileWait = waterCastTime;
                        Invoke("StopCasting", waterCastTime);
                        break;
                    case SpellElement.ice:
                        projectileWait = iceCastTime;
                        Invoke("StopCasting", iceCastTime);
                        break;
                    case SpellElement.electric:
                        projectileWait = electricCastTime;
                        Invoke("StopCasting", electricCastTime);
                        break;
                }
            }

            // Right click spawns the defensive prefab at once, at the player's own position and
            // rotation, unlike a projectile, which waits for its cast time.
            if (Input.GetKeyDown(KeyCode.Mouse1) && defensiveWait <= 0)
            {
                switch (chosenSpellElement)
                {
                    case SpellElement.air:
                        // isCastingDefense gets one integer per element (earth 1, air 2, fire 3,
                        // ice 4, electric 5, water 6), and 0 means no defence. ResetAnimation sets
                        // it back to 0 after 1 s, or after 5 s for ice.
                        anim.SetInteger("isCastingDefense", 2);
                        Invoke("ResetAnimation", 1);
                        break;
                    case SpellElement.earth:
                        anim.SetInteger("isCastingDefense", 1);
                        Invoke("ResetAnimation", 1);
                        break;
                    case SpellElement.fire:
                        anim.SetInteger("isCastingDefense", 3);
                        Invoke("ResetAnimation", 1);
                        break;
                    case SpellElement.ice:
                        anim.SetInteger("isCastingDefense", 4);
                        Invoke("ResetAnimation", 5);
                        break;
                    case SpellElement.electric:
                        anim.SetInteger("isCastingDefense", 5);
                        Invoke("ResetAnimation", 1);
                        break;
                    case SpellElement.water:
                        anim.SetInteger("isCastingDefense", 6);
                        Invoke("ResetAnimation", 1);
                        break;
                }

                PhotonView spellView = PhotonNetwork.Instantiate(defensiveToCast.name, 
                    transform.position, transform.rotation, 0).GetComponent<PhotonView>();

                // AllBuffered keeps the RPC in the room, so players who join later also link the
                // spell to its caster. The view ID is sent because a component reference cannot
                // travel over the network.
                photonView.RPC("SetCasterDefense", RpcTarget.AllBuffered, spellView.ViewID);
            }
        }
    }

    /// <summary>
    /// Runs on every client. It finds the spawned spell by its view ID and stores this component as
    /// its caster, so the spell must exist there and carry a DefensiveSpell.
    /// </summary>
    [PunRPC]
    private void SetCasterDefense(int spellViewID)
    {
        PhotonView.Find(spellViewID).gameObject.GetComponent<DefensiveSpell>().caster = this;
    }

    /// <summary>
    /// Same as SetCasterDefense but for projectiles. SpellProjectile uses caster for its cooldown
    /// and to name the attacker in its damage RPC.
    /// </summary>
    [PunRPC]
    private void SetCasterProjectile(int spellViewID)
    {
        PhotonView.Find(spellViewID).gameObject.GetComponent<SpellProjectile>().caster = this;
    }

    /// <summary>
    /// Runs after the element's cast time: it ends the cast animation, then spawns the projectile
    /// at spellSpawnLocation. projectileToCast is read at this moment, so changing the element
    /// during the wait changes which projectile appears.
    /// </summary>
    private void StopCasting()
    {
        anim.SetBool("isCasting", false);

        PhotonView spellView = PhotonNetwork.Instantiate(projectileToCast.name, spellSpawnLocation.position,
            spellSpawnLocation.rotation, 0).GetComponent<PhotonView>();

        photonView.RPC("SetCasterProjectile", RpcTarget.AllBuffered, spellView.ViewID);        
    }

    /// <summary>
    /// Public entry used by SpellPickup. It sets the element and both slots directly and leaves
    /// both cooldowns unchanged.
    /// </summary>
    public void SetElement(SpellElement element)
    {
        switch (element)
        {
            case SpellElement.air:
                projectileToCast = airProjectile;
                defensiveToCast = airDefenseive;
                chosenSpellElement = SpellElement.air;
                break;
            case SpellElement.earth:
                projectileToCast = earthProjectile;
                defensiveToCast = earthDefensive;
                chosenSpellElement = SpellElement.earth;
                break;
            case SpellElement.fire:
                projectileToCast = fireProjectile;
                defensiveToCast = fireDefensive;
                chosenSpellElement = SpellElement.fire;
                break;
            case SpellElement.water:
                projectileToCast = waterProjectile;
                defensiveToCast = waterDefensive;
                chosenSpellElement = SpellElement.water;
                break;
            case SpellElement.ice:
                projectileToCast = iceProjectile;
                defensiveToCast = iceDefensive;
                chosenSpellElement = SpellElement.ice;
                break;
            case SpellElement.electric:
                projectileToCast = electricProjectile;
                defensiveToCast = electricDefensive;
                chosenSpellElement = SpellElement.electric;
                break;
        }
    }

    /// <summary>
    /// Scheduled from the right-click branch. It returns the defensive animation state to 0.
    /// </summary>
    private void ResetAnimation()
    {
        anim.SetInteger("isCastingDefense", 0);
    }
}

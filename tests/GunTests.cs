using System.Linq;
using PelriVio.USK.Scripts;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class GunTests
{
    static TestHealth Zombie() => Object.FindObjectsOfType<TestAIController>().First(a => a.enemyType == TestAIController.AIType.mob).GetComponent<TestHealth>();

    static TestWeaponController Gunner()
    {
        Match.Load(0);
        return Match.Me().GetComponent<TestWeaponController>();
    }

    [Fact]
    public void TheGunnerTakesAGunAndItsShotsHurtTheZombieUntilTheKillIsCredited()
    {
        var guns = Gunner();

        Match.Line("Alpha1");
        Assert.True(guns.pistolObject.activeSelf);
        Assert.True(guns.anim.GetBool("hasPistol"));
        Match.Line("Mouse0");
        Assert.Equal(15, Zombie().health);
        Assert.Equal("11 / " + guns.ammoReserve, guns.ui.ammoText.text);
        Assert.True(guns.pistolFlashLocation.gameObject.activeSelf);
        Match.Line("wait 0.3");
        Assert.False(guns.pistolFlashLocation.gameObject.activeSelf);

        Match.Line("Alpha2");
        Assert.Equal((30, TestWeaponController.AttackStyle.Auto), (guns.ammoInClip, guns.attackStyle));
        Assert.False(guns.pistolObject.activeSelf);
        Assert.Same(guns.rifleShot, guns.GetComponent<AudioSource>().clip);
        Match.Line("Mouse0 1");
        Assert.Equal(20, guns.ammoInClip);
        Assert.Equal(1, Match.Me().kills);
        Match.Line("Alpha1");
        Assert.Equal((11, 20), (guns.ammoInClip, guns.rifleAmmoInClip));
        Match.Line("Alpha1");
        Assert.Equal((TestWeaponController.WeaponList.none, 11), (guns.weaponEquipped, guns.pistolAmmoInClip));
    }

    [Fact]
    public void ReloadsFillTheClipFromTheReserveAndBlockShots()
    {
        var guns = Gunner();
        Match.Line("Alpha1");
        (guns.ammoInClip, guns.ammoReserve) = (0, 5);

        Match.Line("Mouse0");
        Assert.True(guns.isReloading);
        Match.Line("wait 0.5");
        Match.Line("Mouse0");
        Assert.Equal(0, guns.ammoInClip);
        Match.Line("wait 0.5");
        Assert.Equal((5, 0), (guns.ammoInClip, guns.ammoReserve));

        guns.ammoInClip = 0;
        Match.Line("R");
        Assert.False(guns.isReloading);
        Match.Line("E");
        Match.Line("R");
        Match.Line("wait 1");
        Assert.Equal((12, 987), (guns.ammoInClip, guns.ammoReserve));

        guns.player.isDead = true;
        Match.Line("Mouse0");
        Assert.Equal(12, guns.ammoInClip);
    }

    [Fact]
    public void DealDamageTakesDamageOffTheLastBodyPartHitAndAtZeroEndsIt()
    {
        var guns = Gunner();
        Match.Line("Alpha1");
        Match.Line("Mouse0");
        var zombie = Zombie();

        guns.DealDamage(0, null);
        Assert.Equal(10, zombie.health);
        Assert.Equal(5, guns.DealDamage(Object.FindObjectsOfType<BodyPartCollider>().First(b => b.hp == zombie)));
        guns.DealDamage(0, null);
        Assert.True(zombie.anim.GetBool("Death"));
        Assert.Equal(1, guns.player.kills);
        Match.Line("wait");
        Assert.Null(zombie.GetComponent<TestHealth>());
    }

    [Fact]
    public void AmmoPickupsFillTheReserveOfTheirTypeAndOnlyForGunners()
    {
        var guns = Gunner();
        Assert.InRange(guns.pistolReserve, 29, 34);
        Assert.Null(Object.FindObjectOfType<ItemPickUp>());
        Match.Line("Alpha2");

        var pickup = Object.Instantiate(Resources.Load("AmmoPickup"), guns.transform.position, Quaternion.identity).GetComponent<ItemPickUp>();
        (pickup.ammoType, pickup.minAmmoDrop, pickup.maxAmmoDrop) = (ItemPickUp.ammoTypeList.rifleAmmo, 7, 7);
        Match.Line("wait");
        Assert.Equal((67, 67), (guns.rifleReserve, guns.ammoReserve));
        Assert.Equal("30 / 67", guns.ui.ammoText.text);
        Assert.False(pickup);

        var other = Object.FindObjectsOfType<TestWeaponController>().Single(g => g != guns);
        var reserve = other.pistolReserve;
        pickup = Object.Instantiate(Resources.Load("AmmoPickup"), other.transform.position, Quaternion.identity).GetComponent<ItemPickUp>();
        Match.Line("wait");
        Assert.Equal((reserve, "30 / 67"), (other.pistolReserve, guns.ui.ammoText.text));
        Assert.False(pickup);

        Match.Load(1);
        Assert.NotNull(Object.FindObjectOfType<ItemPickUp>());
    }

    [Fact]
    public void TheRandomizerGivesEachGunnerADifferentWeaponOnceAllAreThere()
    {
        Match.Load(1);
        Match.Line("wait");
        Assert.All(Object.FindObjectsOfType<TestWeaponController>(), g => Assert.Null(g.weaponName));

        Match.Load(0);
        Match.Line("wait");
        var given = Object.FindObjectsOfType<TestWeaponController>().Select(g => g.weaponName).ToList();
        Assert.Equal(2, given.Distinct().Count());
        Assert.All(given, name => Assert.Contains(name, new[] { "pistol", "rifle", "shotgun" }));

        var stranger = new GameObject("WeaponRandomizer");
        stranger.AddComponent<PhotonView>().Owner = new Player(2);
        var randomizer = stranger.AddComponent<WeaponRandomizer>();
        (randomizer.allWeapons, randomizer.weaponOptions) = (new() { "pistol", "rifle" }, new());
        Match.Line("wait");
        Assert.False(stranger);
    }

    [Fact]
    public void TheSoldierTakesEachGunFromItsKeyAndShootsTheZombie()
    {
        Match.Load(2);
        var arms = Match.Me().GetComponent<WeaponManager>();

        Match.Line("Alpha1");
        var pistol = arms.GetComponent<Pistol>();
        Assert.True(arms.weaponModels[0].activeSelf);
        Assert.Equal(1, pistol.anim.GetInteger("hasWeapon"));
        Match.Line("Mouse0");
        Assert.Equal((11, 5f), (pistol.currentAmmo, Zombie().health));
        Assert.True(pistol.anim.GetBool("isShooting"));
        Match.Line("wait 0.1");
        Assert.False(pistol.anim.GetBool("isShooting"));

        Match.Line("Alpha2");
        Assert.False(pistol.enabled || arms.weaponModels[0].activeSelf);
        Assert.True(arms.GetComponent<AutoRifle>().enabled && arms.weaponModels[1].activeSelf);
        Match.Line("Alpha2");
        Assert.Equal((WeaponManager.WeaponList.none, 0), (arms.currentWeapon, pistol.anim.GetInteger("hasWeapon")));
        Assert.False(arms.weaponModels[1].activeSelf);
        Match.Line("Alpha1");
        Assert.Same(pistol, arms.GetComponent<Pistol>());
        Assert.True(pistol.enabled);
        Assert.Equal(11, pistol.currentAmmo);
    }

    [Fact]
    public void SoldierGunsBurstReloadAtOnceAndFireNothingWhenEmpty()
    {
        Match.Load(2);
        Match.Line("Alpha4");
        var burst = Match.Me().GetComponent<BurstRifle>();

        Match.Line("Mouse0");
        Match.Line("wait 0.2");
        Assert.Equal(30, burst.currentAmmo);
        Match.Line("R");
        Assert.Equal((33, 96), (burst.currentAmmo, burst.reserveAmmo));
        Match.Line("Mouse0");
        Assert.Equal(33, burst.currentAmmo);

        Match.Line("wait 1.5");
        burst.currentAmmo = 0;
        Match.Line("Mouse0");
        Assert.Equal(0, burst.currentAmmo);
        Assert.False(burst.anim.GetBool("isShooting"));
    }
}

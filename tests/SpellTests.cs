using System;
using System.IO;
using System.Linq;
using PelriVio.USK.Scripts;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Element = SpellCasting.SpellElement;

public class SpellTests
{
    static SpellCasting Mage()
    {
        Match.Load(1);
        return Match.Me().GetComponent<SpellCasting>();
    }

    static TestPlayerController Other() => Object.FindObjectsOfType<TestPlayerController>().First(p => p != Match.Me());

    static bool Holds(SpellCasting spells, Element element) =>
        spells.chosenSpellElement == element && spells.projectileToCast.name.StartsWith(element.ToString()) && spells.defensiveToCast.name.StartsWith(element.ToString());

    [Fact]
    public void TheElementKeysStepThroughAllSixElementsBothWaysAndOnlyForTheOwnMage()
    {
        var spells = Mage();
        Assert.True(Holds(spells, Element.electric));

        var seen = Enumerable.Range(0, 6).Select(_ => { Match.Line("Alpha1"); return spells.chosenSpellElement; }).ToList();
        Assert.Equal(6, seen.Distinct().Count());
        Assert.True(Holds(spells, Element.electric));
        Match.Line("Alpha1");
        Match.Line("Alpha2");
        Assert.True(Holds(spells, Element.electric));
        spells.SetElement(Element.air);
        Assert.True(Holds(spells, Element.air));

        spells.GetComponent<PhotonView>().Owner = new Player(2);
        Match.Line("Alpha1");
        Match.Line("Mouse0");
        Match.Line("wait 1");
        Assert.Equal(Element.air, spells.chosenSpellElement);
        Assert.Null(Object.FindObjectOfType<SpellProjectile>());
    }

    [Fact]
    public void AProjectileIsCastAfterItsTimeAndHurtsAndPushesTheOtherPlayer()
    {
        var spells = Mage();
        var log = new StringWriter();
        Console.SetOut(log);

        Match.Line("Mouse0");
        Assert.True(spells.GetComponent<Animator>().GetBool("isCasting"));
        Match.Line("wait 0.5");
        var projectile = Object.FindObjectOfType<SpellProjectile>();
        Assert.Same(spells, projectile.caster);
        Assert.False(spells.GetComponent<Animator>().GetBool("isCasting"));
        Match.Line("Mouse0");
        Match.Line("wait 1");

        Assert.Single(Object.FindObjectsOfType<PhotonView>(), v => v.name == "Explosion");
        Assert.Null(Object.FindObjectOfType<SpellProjectile>());
        Assert.Equal(90, Other().GetComponent<TestHealth>().health);
        Assert.Equal((0f, 0f), (Other().transform.position.x, Other().transform.position.y));
        Assert.InRange(Other().transform.position.z, 10.4f, 10.7f);
        Assert.Contains("BodyPart (UnityEngine.GameObject)", log.ToString());
    }

    [Fact]
    public void ADefensiveSpellIsCastAtTheMageAndItsCooldownHoldsTheNext()
    {
        var spells = Mage();
        var anim = spells.GetComponent<Animator>();

        Match.Line("Mouse1");
        var shield = Object.FindObjectOfType<DefensiveSpell>();
        Assert.Same(spells, shield.caster);
        Assert.Equal(spells.transform.position.ToString(), shield.transform.position.ToString());
        Assert.Equal(5, anim.GetInteger("isCastingDefense"));
        Match.Line("Mouse1");
        Assert.Single(Object.FindObjectsOfType<DefensiveSpell>());
        Match.Line("wait 1");
        Assert.Equal(0, anim.GetInteger("isCastingDefense"));

        spells.SetElement(Element.ice);
        Match.Line("wait 1");
        Match.Line("Mouse1");
        Assert.Equal(2, Object.FindObjectsOfType<DefensiveSpell>().Length);
        Match.Line("wait 4");
        Assert.Equal(4, anim.GetInteger("isCastingDefense"));
        Match.Line("wait 1");
        Assert.Equal(0, anim.GetInteger("isCastingDefense"));
    }

    [Fact]
    public void AProjectileEndsPastItsRangeAndDealsDamageOnceOnly()
    {
        var spells = Mage();
        var astray = Object.Instantiate(spells.fireProjectile, new Vector3(0, 0, -3), new Quaternion(0, 1, 0, 0)).GetComponent<SpellProjectile>();
        astray.caster = spells;
        Match.Line("wait 1.9");
        Assert.True(astray);
        Match.Line("wait 0.2");
        Assert.False(astray);
        Assert.Single(Object.FindObjectsOfType<PhotonView>(), v => v.name == "Explosion");

        var hit = Object.Instantiate(spells.fireProjectile, new Vector3(0, 0, -3), Quaternion.identity).GetComponent<SpellProjectile>();
        hit.caster = spells;
        Match.Line("wait");
        var body = new Collision { collider = Object.FindObjectsOfType<BodyPartCollider>().First(b => b.hp.player == Other()).GetComponent<Collider>() };
        hit.OnCollisionEnter(body);
        hit.OnCollisionEnter(body);
        Assert.Equal(90, Other().GetComponent<TestHealth>().health);

        var copy = Object.Instantiate(spells.fireProjectile, new Vector3(0, 0, -3), new Quaternion(0, 1, 0, 0)).GetComponent<SpellProjectile>();
        copy.caster = spells;
        copy.GetComponent<PhotonView>().Owner = new Player(2);
        Match.Line("wait 2.1");
        Assert.True(copy);
        copy.OnCollisionEnter(body);
        Assert.Equal(90, Other().GetComponent<TestHealth>().health);
        Assert.Equal(2, Object.FindObjectsOfType<PhotonView>().Count(v => v.name == "Explosion"));

        var zombie = Object.FindObjectsOfType<BodyPartCollider>().First(b => b.hp.GetComponent<TestAIController>());
        hit = Object.Instantiate(spells.fireProjectile, zombie.transform.position, Quaternion.identity).GetComponent<SpellProjectile>();
        hit.caster = spells;
        Match.Line("wait");
        Assert.False(hit);
        Assert.Equal(10, zombie.hp.health);
    }

    [Fact]
    public void ASpellPickupGivesItsElementToAMageOnly()
    {
        Assert.True(Holds(Mage(), Element.electric));
        Assert.Null(Object.FindObjectOfType<SpellPickup>());

        var theirs = new GameObject("SpellPickup");
        theirs.AddComponent<PhotonView>().Owner = new Player(2);
        theirs.AddComponent<SphereCollider>().isTrigger = true;
        theirs.AddComponent<SpellPickup>().elementPickup = Element.ice;
        Match.Line("wait");
        Assert.True(Holds(Match.Me().GetComponent<SpellCasting>(), Element.ice));
        Assert.True(theirs);

        Match.Load(0);
        Assert.NotNull(Object.FindObjectOfType<SpellPickup>());
    }
}

/*
 * Builds the whole match in code and then drives it one typed line at a time. Load reloads scene 1
 * and creates the managers, pickups, three character prefabs, a spawner and two monsters. It steps
 * one frame, then adds a second gunner owned by actor 2. Line turns a command into a held key or a
 * wait, counted in fixed frames of Frame seconds, and runs those frames through Run. It answers
 * with Status, which reports the local player found by Me, every monster and any other player.
 */
using System;
using System.Globalization;
using System.Linq;
using PelriVio.USK.Scripts;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// Unity's part: the match's scene and prefabs, built in code as the inspector would set them (art is
// blank), frames of a fixed length, and the keys typed in.
public static class Match
{
    /// <summary>
    /// Seconds per frame, so 50 frames a second. Line divides typed seconds by it, so 1 second
    /// becomes 50 frames.
    /// </summary>
    public const float Frame = 0.02f;

    // The player spawns at the origin facing the zombie, or the other player for the mage (character 1).
    public static void Load(int character)
    {
        SceneManager.LoadScene(1);
        // The room is set after the scene load and claims two players, matching the gunner of
        // actor 2 added at the end of Load.
        PhotonNetwork.CurrentRoom = new Room { PlayerCount = 2 };

        new GameObject("ScoreTracker").AddComponent<ScoreTracker>();
        // Three waypoints at (10, 0, 10), (-10, 0, 10) and (10, 0, -10); only their transforms are
        // kept.
        new GameObject("WorldManager").AddComponent<WorldManager>().waypoints =
            new[] { Place("Waypoint", 10, 10), Place("Waypoint", -10, 10), Place("Waypoint", 10, -10) }.Select(g => g.transform).ToArray();
        var ui = new GameObject("UI").AddComponent<TestUIManager>();
        // The Text sits on the UI object itself, and Status reads its text back as the ammo it
        // shows.
        ui.ammoText = ui.gameObject.AddComponent<Text>();

        var ammo = Place("AmmoPickup", 0, 0);
        ammo.AddComponent<PhotonView>();
        // A trigger of radius 1, so a player within it overlaps it rather than colliding with it.
        Collider(ammo, 1).isTrigger = true;
        var pickup = ammo.AddComponent<ItemPickUp>();
        (pickup.minAmmoDrop, pickup.maxAmmoDrop) = (5, 10);
        // Registered so code can copy it by name. It is also the loot both monsters drop, and one
        // copy is put at the origin.
        Resources.Add(ammo);
        Object.Instantiate(ammo, new Vector3(0, 0, 0), Quaternion.identity);

        var spell = Place("SpellPickup", 0, 0);
        spell.AddComponent<PhotonView>();
        Collider(spell, 1).isTrigger = true;
        spell.AddComponent<SpellPickup>().elementPickup = SpellCasting.SpellElement.electric;
        var node = Place("ResourceNode", 0, 0);
        Collider(node, 2).isTrigger = true;
        var resources = node.AddComponent<ResourceNode>();
        (resources.minAmount, resources.maxAmount) = (1, 5);

        var selection = new GameObject("PlayerSelection").AddComponent<PlayerSelection>();
        // The index matches the CHARACTER argument: 0 gunner, 1 mage, 2 soldier. Each prefab is
        // built and registered before selection gets it.
        selection.characterOptions = new[] { Gunner(ui), Mage(), Soldier() };
        selection.chosenCharacter = character;
        var randomizer = new GameObject("WeaponRandomizer");
        randomizer.AddComponent<PhotonView>();
        var weapons = randomizer.AddComponent<WeaponRandomizer>();
        (weapons.allWeapons, weapons.weaponOptions) = (new() { "pistol", "rifle", "shotgun" }, new());

        var spawner = new GameObject("PlayerSpawner");
        var spawn = spawner.AddComponent<TestPlayerSpawn>();
        spawn.photonView = spawner.AddComponent<PhotonView>();
        // Two spawn points are children of the spawner prefab, at the origin and at (0, 0, 10).
        spawn.playerSpawnList = new() { Place("SpawnPoint", 0, 0, spawner).transform, Place("SpawnPoint", 0, 10, spawner).transform };
        spawn.playerSpawnList.ForEach(p => p.gameObject.AddComponent<TestSpawnLocation>());
        // The first point faces (10, 0, 0), where the zombie copy goes. For the mage it faces (0,
        // 0, 10), the second point, where the other player appears.
        spawn.playerSpawnList[0].LookAt(new Vector3(character == 1 ? 0 : 10, 0, character == 1 ? 10 : 0));
        // The second spawn point faces back toward the origin and the first player.
        spawn.playerSpawnList[1].LookAt(new Vector3(0, 0, 0));
        // The spawner is registered so it can be copied by name, and the manager gets this same
        // object as its prefab.
        Resources.Add(spawner);
        Place("PlayerSpawnManager", 0, 0).AddComponent<PlayerSpawnManager>().playerSpawnerPrefab = spawner;

        // The zombie and the boss come after the spawn manager, so they wake when the player has spawned.
        var zombie = Monster("Zombie", TestAIController.AIType.mob, 20, 0.5f, ammo);
        // 2 units a second, which is 0.04 units in each frame of Frame seconds.
        zombie.agent.speed = 2;
        (zombie.attackTimer, zombie.attackRange, zombie.damage) = (1, 1.5f, 5);
        Resources.Add(zombie.gameObject);
        // Only this copy goes to (10, 0, 0). The template made by Monster stays where Place put
        // it, at the origin.
        Object.Instantiate(zombie.gameObject, new Vector3(10, 0, 0), Quaternion.identity);
        // The boss is neither copied nor registered: the object built here, moved to (-4, 0, 0),
        // is the one in the scene.
        var boss = Monster("Boss", TestAIController.AIType.boss, 200, 1, ammo);
        boss.transform.position = new Vector3(-4, 0, 0);
        (boss.attackTimer, boss.attackRange, boss.damage, boss.smashSize, boss.lookAtRange) = (2, 5, 10, 5, 3);
        // Set on top of dropLoot from Monster; the loot list still holds only the ammo pickup.
        boss.GetComponent<TestHealth>().dropAllLoot = true;

        // Everything above gets one frame of Frame seconds before the second player exists.
        Engine.Step(Frame);

        // The second player, a gunner owned by actor 2, joins on the next frame.
        var other = Object.Instantiate(selection.characterOptions[0], spawn.playerSpawnList[1].position, spawn.playerSpawnList[1].rotation);
        // Actor 2 is not the local actor 1, so this view's IsMine is false. Me skips it, and
        // Status lists it as other.
        other.GetComponent<PhotonView>().Owner = new Player(2);
    }

    /// <summary>
    /// Makes an object at (x, 0, z), always at ground height, and parents it only when a parent is
    /// given. The position is set before parenting.
    /// </summary>
    static GameObject Place(string name, float x, float z, GameObject parent = null)
    {
        var placed = new GameObject(name);
        placed.transform.position = new Vector3(x, 0, z);
        if (parent)
        {
            placed.transform.SetParent(parent.transform);
        }
        return placed;
    }

    static SphereCollider Collider(GameObject owner, float radius)
    {
        var collider = owner.AddComponent<SphereCollider>();
        collider.radius = radius;
        return collider;
    }

    /// <summary>
    /// Deactivates the object and returns it, so it can wrap Place in one expression.
    /// </summary>
    static GameObject Hidden(GameObject hidden)
    {
        hidden.SetActive(false);
        return hidden;
    }

    /// <summary>
    /// count separate clips: Gunner takes four for shots and reloads, and Soldier takes eight for
    /// attacks and reloads.
    /// </summary>
    static AudioClip[] Clips(int count) => Enumerable.Range(0, count).Select(_ => new AudioClip()).ToArray();

    // A body: TestHealth with its animator, and a BodyPartCollider child that takes the hits.
    static TestHealth Body(GameObject owner, float health, float radius)
    {
        // Health lives on the owner, but hits land on the BodyPart child, whose BodyPartCollider
        // points back to this hp.
        var hp = owner.AddComponent<TestHealth>();
        hp.health = health;
        hp.anim = owner.AddComponent<Animator>();
        var part = Place("BodyPart", 0, 0, owner);
        // The child's sphere radius is 1 for characters, 0.5 for the zombie and 1 for the boss.
        Collider(part, radius);
        part.AddComponent<BodyPartCollider>().hp = hp;
        return hp;
    }

    /// <summary>
    /// Every monster starts at the origin with one loot prefab. Its agent stops 1 unit short of the
    /// target, and lookAtRange 10 is a default the boss lowers to 3.
    /// </summary>
    static TestAIController Monster(string name, TestAIController.AIType type, float health, float radius, GameObject loot)
    {
        var monster = Place(name, 0, 0);
        monster.AddComponent<PhotonView>();
        var hp = Body(monster, health, radius);
        (hp.dropLoot, hp.possibleLoot) = (true, new() { loot });
        var ai = monster.AddComponent<TestAIController>();
        ai.agent = monster.AddComponent<NavMeshAgent>();
        ai.agent.stoppingDistance = 1;
        (ai.enemyType, ai.proximityToTarget, ai.deathTime, ai.lookAtRange) = (type, 2, 3, 10);
        ai.mesh = monster.AddComponent<SkinnedMeshRenderer>();
        // Two blank materials for the mesh to choose from.
        ai.materialOptions = new[] { new Material(), new Material() };
        return ai;
    }

    // A character prefab: its view, controller with camera, body, animator, audio, collider and rigidbody.
    static GameObject Character(string name)
    {
        var character = new GameObject(name);
        character.AddComponent<PhotonView>();
        var camera = Place("Camera", 0, 0, character);
        camera.AddComponent<Camera>();
        character.AddComponent<TestPlayerController>().thisCamera = camera;
        Body(character, 100, 1);
        character.AddComponent<AudioSource>();
        // A 0.5 sphere on the character itself, besides the radius-1 body part child.
        Collider(character, 0.5f);
        character.AddComponent<Rigidbody>();
        // Registered so the spawn code can copy the character by name.
        Resources.Add(character);
        return character;
    }

    static GameObject Gunner(TestUIManager ui)
    {
        var gunner = Character("Gunner");
        var guns = gunner.AddComponent<TestWeaponController>();
        (guns.extraController, guns.ui, guns.reloadTime) = (false, ui, 1);
        // The gun aims with the Camera component on the camera child that Character made.
        guns.playerCam = gunner.GetComponent<TestPlayerController>().thisCamera.GetComponent<Camera>();
        // Both guns start inactive, and each flash point is a hidden child of its gun.
        guns.pistolObject = Hidden(Place("Pistol", 0, 0, gunner));
        guns.rifleObject = Hidden(Place("Rifle", 0, 0, gunner));
        guns.pistolFlashLocation = Hidden(Place("PistolFlash", 0, 0.5f, guns.pistolObject)).transform;
        guns.rifleFlashLocation = Hidden(Place("RifleFlash", 0, 1, guns.rifleObject)).transform;
        (guns.pistolAmmoInClip, guns.pistolReserve, guns.rifleAmmoInClip, guns.rifleReserve) = (12, 24, 30, 60);
        var clips = Clips(4);
        (guns.pistolShot, guns.rifleShot, guns.pistolReload, guns.rifleReload) = (clips[0], clips[1], clips[2], clips[3]);
        return gunner;
    }

    // The mage has a projectile and a defensive prefab for each of the six elements.
    static GameObject Mage()
    {
        var mage = Character("Mage");
        var spells = mage.AddComponent<SpellCasting>();
        spells.spellSpawnLocation = Place("SpellSpawnLocation", 0, 1.5f, mage).transform;
        var explosion = new GameObject("Explosion");
        explosion.AddComponent<PhotonView>();
        Resources.Add(explosion);
        // Goes over SpellCasting's public fields by reflection. Names ending in CastTime get 0.5
        // seconds. Names ending in Projectile or containing Defen get a spell prefab named after
        // the field. Others are left alone, and CastTime is tested first, so a field matching both
        // gets the time.
        foreach (var field in typeof(SpellCasting).GetFields())
        {
            if (field.Name.EndsWith("CastTime"))
            {
                field.SetValue(spells, 0.5f);
            }
            else if (field.Name.EndsWith("Projectile") || field.Name.Contains("Defen"))
            {
                field.SetValue(spells, Spell(field.Name, explosion));
            }
        }
        return mage;
    }

    /// <summary>
    /// The name decides the kind. A name ending in Projectile gives a projectile that uses the
    /// shared Explosion prefab; any other name gives a DefensiveSpell.
    /// </summary>
    static GameObject Spell(string name, GameObject explosion)
    {
        var spell = new GameObject(name);
        spell.AddComponent<PhotonView>();
        if (name.EndsWith("Projectile"))
        {
            var projectile = spell.AddComponent<SpellProjectile>();
            (projectile.speed, projectile.damage, projectile.knockbackDistance, projectile.range) = (10, 10, 0.5f, 20);
            (projectile.explosion, projectile.explosionSound) = (explosion, new AudioClip());
            Collider(spell, 0.2f);
            spell.AddComponent<Rigidbody>();
            spell.AddComponent<WhatIsThis>();
        }
        else
        {
            spell.AddComponent<DefensiveSpell>();
        }
        Resources.Add(spell);
        return spell;
    }

    static GameObject Soldier()
    {
        var soldier = Character("Soldier");
        var arms = soldier.AddComponent<WeaponManager>();
        // Four hidden models in this order: Pistol, AutoRifle, SemiRifle, BurstRifle. The attack
        // and reload sounds come in matching sets of four.
        arms.weaponModels = new[] { "Pistol", "AutoRifle", "SemiRifle", "BurstRifle" }.Select(n => Hidden(Place(n, 0, 0, soldier))).ToArray();
        (arms.weaponAttacks, arms.weaponReloads, arms.emptySound) = (Clips(4), Clips(4), new AudioClip());
        return soldier;
    }

    // One typed line: KEY or KEY SECONDS holds the key, then lets it go; wait SECONDS holds none.
    public static string Line(string line)
    {
        // Splits on spaces and drops empty words, so extra spaces are harmless.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var seconds = Frame;
        // One word keeps seconds at Frame. Two words need an invariant-culture number, such as 0.5
        // and not 0,5. No words, or three or more, are refused.
        if (words.Length is < 1 or > 2 || words.Length == 2 && !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
        {
            return "can't read: " + line;
        }
        // Seconds become whole frames, at least one. 0.5 s is 25 frames; 0.001 s rounds to 0 and
        // becomes 1, as does any negative time.
        var frames = Math.Max(1, (int)Math.Round(seconds / Frame));
        if (words[0] == "wait")
        {
            // A wait only steps time and holds no key.
            Run(frames);
        }
        else if (Enum.TryParse(words[0], out KeyCode key) && Enum.IsDefined(key))
        {
            // Key names match KeyCode case-sensitively, and a number that is not a defined key is
            // refused. One more frame runs after the hold so the release is seen: "E 0.1" holds E
            // for frames 1 to 5 and lets it up on frame 6.
            Input.Hold(key, frames);
            Run(frames + 1);
        }
        else
        {
            return "can't read: " + line;
        }
        // Every line that is read answers with the status after its frames have run.
        return Status();
    }

    public static void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Engine.Step(Frame);
        }
    }

    /// <summary>
    /// Finds the first controller whose view belongs to the local actor, or null when there is
    /// none.
    /// </summary>
    public static TestPlayerController Me() =>
        Object.FindObjectsOfType<TestPlayerController>().FirstOrDefault(p => p.photonView.IsMine);

    public static string Status()
    {
        var me = Me();
        if (!me)
        {
            return "no player in the scene";
        }
        // The ammo part is blank while the UI text is unset; the hand part depends on the
        // character, as Hand decides.
        var status = $"player {Health(me)} {(me.isDead ? "dead" : "alive")} kills {me.kills} | ammo {Object.FindObjectOfType<TestUIManager>()?.ammoText.text} | hand {Hand(me)}";
        // The node part appears only while nearGatherNode is set.
        if (me.nearGatherNode)
        {
            status += $" | near {me.gatherNode.nodeType} node of {me.gatherNode.amountToGive}";
        }
        foreach (var ai in Object.FindObjectsOfType<TestAIController>())
        {
            // Each monster shows its type, health, state and distance from the player to one
            // decimal.
            status += $" | {ai.enemyType} {Health(ai)} {ai.currentState} {Vector3.Distance(ai.transform.position, me.transform.position):F1}m away";
        }
        // Lists every other controller, such as actor 2's gunner, with its position to two
        // decimals.
        foreach (var other in Object.FindObjectsOfType<TestPlayerController>().Where(p => p != me))
        {
            status += $" | other {Health(other)} at {other.transform.position}";
        }
        return status;
    }

    /// <summary>
    /// A dash stands for a body with no TestHealth.
    /// </summary>
    static string Health(Component body) => body.GetComponent<TestHealth>() is TestHealth hp ? hp.health.ToString() : "-";

    static string Hand(TestPlayerController me)
    {
        // Tries the gunner first, then the mage, and reads any other player as a soldier.
        if (me.GetComponent<TestWeaponController>() is TestWeaponController guns)
        {
            // Adds ", given" and the name only when weaponName is set.
            return guns.weaponEquipped + (string.IsNullOrEmpty(guns.weaponName) ? "" : ", given " + guns.weaponName);
        }
        if (me.GetComponent<SpellCasting>() is SpellCasting spells)
        {
            return spells.chosenSpellElement.ToString();
        }
        // The ammo comes from an enabled WeaponClass on the player's own object; with none found,
        // only the weapon is shown.
        var gun = Object.FindObjectsOfType<WeaponClass>().FirstOrDefault(w => w.enabled && w.gameObject == me.gameObject);
        return me.GetComponent<WeaponManager>().currentWeapon + (gun ? $" {gun.currentAmmo} / {gun.reserveAmmo}" : "");
    }
}

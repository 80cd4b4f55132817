/*
 * Drives a loaded multiplayer scene with "wait" lines and checks how monsters, damage, loot and
 * player spawning behave as time passes. Two helpers find scene objects: Monster picks an AI by
 * enemy type, and Other picks the first player controller that is not the local one. Damage goes
 * through PhotonView RPCs that name the local player's view ID as the shooter. Remote ownership is
 * simulated by assigning new Player objects as owners. Destroyed Unity objects are checked through
 * their bool conversion, which turns false once the engine has removed them.
 */
using System;
using System.IO;
using System.Linq;
using PelriVio.USK.Scripts;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using AIType = PelriVio.USK.Scripts.TestAIController.AIType;
using AIStates = PelriVio.USK.Scripts.TestAIController.AIStates;

public class WorldTests
{
    /// <summary>
    /// First throws if the scene holds no AI of the requested type, so call this before that
    /// monster is destroyed.
    /// </summary>
    static TestAIController Monster(AIType type) => Object.FindObjectsOfType<TestAIController>().First(a => a.enemyType == type);

    static TestPlayerController Other() => Object.FindObjectsOfType<TestPlayerController>().First(p => p != Match.Me());

    [Fact]
    public void TheZombieWalksUpToThePlayerAndHitsItUntilItIsDeadThenWandersOff()
    {
        Match.Load(0);
        // With the boss removed, only the zombie can hurt the player, so every health change below
        // comes from it.
        Object.Destroy(Monster(AIType.boss).gameObject);
        var zombie = Monster(AIType.mob);
        var me = Match.Me();
        // Starting at 7 health makes the fight short: the assert after 5.5 seconds expects 2,
        // meaning 5 points of damage have landed, and one more second finishes the player.
        me.GetComponent<TestHealth>().health = 7;
        var log = new StringWriter();
        // Console output is captured so the test can prove the death sequence logged no exception.
        Console.SetOut(log);

        Match.Line("wait 5.5");
        Assert.Same(me, zombie.targetPlayer);
        Assert.InRange(Vector3.Distance(zombie.transform.position, me.transform.position), 0.9f, 1.1f);
        // A forward vector with x below -0.99 means the zombie is facing almost straight along -x,
        // toward the player it reached.
        Assert.True(zombie.transform.forward.x < -0.99f);
        Assert.Equal(2, me.GetComponent<TestHealth>().health);
        Match.Line("wait 1");

        Assert.True(me.isDead);
        Assert.True(me.GetComponent<TestHealth>().anim.GetBool("Death"));
        Assert.DoesNotContain("Exception", log.ToString());
        // A kill by a monster must not be credited to either player.
        Assert.Equal((0, 0), (me.kills, Other().kills));
        Match.Line("wait 3");
        Assert.Equal(AIStates.wandering, zombie.currentState);
        Assert.True(Vector3.Distance(zombie.transform.position, me.transform.position) > 3);
    }

    [Fact]
    public void AZombieWhoseTargetDiesTurnsToAnotherPlayer()
    {
        Match.Load(0);
        // The extra zombie spawns 10 units along -x, and the bare wait gives the new object a
        // frame to start before it is told to chase.
        var zombie = Object.Instantiate(Resources.Load("Zombie"), new Vector3(-10, 0, 0), Quaternion.identity).GetComponent<TestAIController>();
        Match.Line("wait");
        zombie.ChasePlayer(Match.Me().gameObject);

        // The death flag is set directly, with no damage, so only the flag is what makes the
        // zombie switch targets.
        Match.Me().isDead = true;
        Match.Line("wait");
        Assert.Equal((AIStates.chasing, Other()), (zombie.currentState, zombie.targetPlayer));
    }

    [Fact]
    public void AtZeroHealthTheMonsterDiesDropsItsLootCreditsTheKillAndIsRemovedLater()
    {
        Match.Load(0);
        var zombie = Monster(AIType.mob).GetComponent<TestHealth>();
        // Duplicating the first loot entry gives the list two entries, yet the Single assert below
        // still expects only one pickup to drop.
        zombie.possibleLoot.Add(zombie.possibleLoot[0]);
        var view = zombie.GetComponent<PhotonView>();
        var shooter = Match.Me().photonView.ViewID;

        // 5 damage leaves 15, so the zombie starts at 20; 15 more brings it to 0, and the third
        // hit must not push health lower or credit a second kill.
        view.RPC("TakeDamage", RpcTarget.All, 5f, shooter);
        Assert.Equal(15, zombie.health);
        Assert.True(zombie.anim.GetBool("Flinch"));
        view.RPC("TakeDamage", RpcTarget.All, 15f, shooter);
        view.RPC("TakeDamage", RpcTarget.All, 15f, shooter);
        Assert.Equal((0f, 1), (zombie.health, Match.Me().kills));
        Assert.True(zombie.anim.GetBool("Death"));
        Assert.Equal(AIStates.dead, zombie.GetComponent<TestAIController>().currentState);
        Assert.Single(Object.FindObjectsOfType<ItemPickUp>());

        // Removal happens between 2.9 and 3.1 seconds after death.
        Match.Line("wait 2.9");
        Assert.True(zombie);
        Match.Line("wait 0.2");
        Assert.False(zombie);

        var boss = Monster(AIType.boss).GetComponent<TestHealth>();
        // The boss starts at 200 health, so this single hit is lethal; its loot list is empty, and
        // the count of 2 pickups shows it drops nothing extra.
        boss.GetComponent<PhotonView>().RPC("TakeDamage", RpcTarget.All, 200f, shooter);
        Assert.Equal(2, Object.FindObjectsOfType<ItemPickUp>().Length);
        Assert.Empty(boss.possibleLoot);

        // This zombie is owned by actor 2, not the local player; killing it adds no pickup and
        // leaves it in place after 3.1 seconds.
        var remote = Object.Instantiate(Resources.Load("Zombie"), new Vector3(10, 0, 0), Quaternion.identity);
        remote.GetComponent<PhotonView>().Owner = new Player(2);
        Match.Line("wait");
        remote.GetComponent<PhotonView>().RPC("TakeDamage", RpcTarget.All, 20f, shooter);
        Assert.Equal(2, Object.FindObjectsOfType<ItemPickUp>().Length);
        Match.Line("wait 3.1");
        Assert.True(remote);
    }

    [Fact]
    public void TheBossFacesThePlayerAndSmashesWhatIsNearAfterItsTimer()
    {
        Match.Load(0);
        Object.Destroy(Monster(AIType.mob).gameObject);
        var boss = Monster(AIType.boss);

        // Facing +x shows the boss has turned toward the player, while health stays at 100 until
        // the timer runs out between 1.9 and 2.1 seconds.
        Match.Line("wait 1.9");
        Assert.True(boss.transform.forward.x > 0.99f);
        Assert.Equal(100, Match.Me().GetComponent<TestHealth>().health);
        Match.Line("wait 0.2");
        // The smash costs the nearby local player 10 (100 to 90) and leaves the other player and
        // the boss unharmed.
        Assert.Equal(90, Match.Me().GetComponent<TestHealth>().health);
        Assert.Equal(100, Other().GetComponent<TestHealth>().health);
        Assert.Equal(200, boss.GetComponent<TestHealth>().health);
    }

    [Fact]
    public void ThePlayerSpawnsAsTheChosenCharacterAtItsSpawnPointBesideAResourceNode()
    {
        Match.Load(1);
        var me = Match.Me();
        var spawner = Object.FindObjectOfType<TestPlayerSpawn>();

        Assert.NotNull(me.GetComponent<SpellCasting>());
        // Comparing formatted strings ignores float differences smaller than the printed
        // precision.
        Assert.Equal(spawner.playerSpawnList[0].forward.ToString(), me.transform.forward.ToString());
        Assert.Same(Object.FindObjectOfType<ResourceNode>(), me.gatherNode);
        Assert.True(me.nearGatherNode);
        // The range is inclusive on both ends, so any amount from 1 through 5 passes.
        Assert.InRange(me.gatherNode.amountToGive, 1, 5);

        // Giving the second character option to actor 4 and adding a fresh spawn manager stands in
        // for a rejoining player, who is expected at spawn point 1.
        Object.FindObjectOfType<PlayerSelection>().characterOptions[1].GetComponent<PhotonView>().Owner = new Player(4);
        new GameObject("Rejoin").AddComponent<PlayerSpawnManager>().playerSpawnerPrefab = Resources.Load("PlayerSpawner");
        Match.Line("wait");
        var rejoined = Object.FindObjectsOfType<TestPlayerController>().Single(p => p.photonView.Owner.ActorNumber == 4);
        Assert.Equal(spawner.playerSpawnList[1].position.ToString(), rejoined.transform.position.ToString());

        // After the RPC, exactly one spawn point is left, at (0, 0, 10).
        spawner.CallRPC();
        Assert.Equal(new Vector3(0, 0, 10).ToString(), spawner.playerSpawnList.Single().position.ToString());
        // A spawner owned by actor 2 is destroyed after one wait.
        var stranger = Object.Instantiate(Resources.Load("PlayerSpawner"), new Vector3(), Quaternion.identity);
        stranger.GetComponent<PhotonView>().Owner = new Player(2);
        Match.Line("wait");
        Assert.False(stranger);
    }

    [Fact]
    public void WithoutSpawnPointsTheMatchEndsAndWithoutTheMastersSpawnerThePlayerSpawnsASecondLater()
    {
        Match.Load(0);
        var prefab = Resources.Load("PlayerSpawner");
        // With an empty spawn list, the new manager cannot place the player, so the room is left,
        // scene 0 is loaded and no local player remains.
        Object.FindObjectOfType<TestPlayerSpawn>().playerSpawnList.Clear();
        new GameObject("Again").AddComponent<PlayerSpawnManager>().playerSpawnerPrefab = prefab;
        Match.Line("wait");
        Assert.Null(PhotonNetwork.CurrentRoom);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Null(Match.Me());

        Match.Load(0);
        prefab = Resources.Load("PlayerSpawner");
        Object.Destroy(Object.FindObjectOfType<TestPlayerSpawn>().gameObject);
        Match.Line("wait");
        // The prefab is given to actor 2 for the late manager, then handed back to the local
        // player before it is instantiated directly.
        prefab.GetComponent<PhotonView>().Owner = new Player(2);
        new GameObject("Late").AddComponent<PlayerSpawnManager>().playerSpawnerPrefab = prefab;
        var players = Object.FindObjectsOfType<TestPlayerController>().Length;
        Match.Line("wait 0.5");
        prefab.GetComponent<PhotonView>().Owner = PhotonNetwork.LocalPlayer;
        Object.Instantiate(prefab, new Vector3(), Quaternion.identity);
        // No player has appeared yet; the next 0.6 seconds, about 1.1 seconds after the manager
        // was added, bring exactly one more.
        Assert.Equal(players, Object.FindObjectsOfType<TestPlayerController>().Length);
        Match.Line("wait 0.6");
        Assert.Equal(players + 1, Object.FindObjectsOfType<TestPlayerController>().Length);
    }
}

/*
 * Spawns the local player's chosen character at a spawn point. Start networks a spawner prefab,
 * then looks for the TestPlayerSpawn owned by the master client and uses its list of spawn
 * transforms. If none is found, it tries once more through SpawnLate after one second. The
 * character is created at the first point and then moved to a slot chosen from its owner's actor
 * number. With an empty list, the client disconnects and loads scene 0.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerSpawnManager : MonoBehaviour
{
    private PlayerSelection playerSelect;

    [SerializeField] private TestPlayerSpawn spawner;

    public GameObject playerSpawnerPrefab;

    private GameObject playerPrefab;

    void Start()
    {
        playerSelect = FindObjectOfType<PlayerSelection>();

        // Every client spawns its own spawner; the loop below keeps the one owned by the master
        // client.
        PhotonNetwork.Instantiate(playerSpawnerPrefab.name, transform.position, transform.rotation);

        TestPlayerSpawn[] allSpawners = FindObjectsOfType<TestPlayerSpawn>();

        foreach (TestPlayerSpawn spawn in allSpawners)
        {
            Debug.Log("Spawn is master?: " + spawn.photonView.Owner.IsMasterClient);

            if (spawn.photonView.Owner.IsMasterClient)
            {
                spawner = spawn;
                break;
            }
        }

        // PlayerSelection must exist in the scene; chosenCharacter indexes its characterOptions
        // list.
        playerPrefab = playerSelect.characterOptions[playerSelect.chosenCharacter];

        if (!spawner)
        {
            Invoke("SpawnLate", 1f);
            return;
        }

        if (spawner.playerSpawnList.Count > 0)
        {
            PhotonView player = PhotonNetwork.Instantiate(playerPrefab.name, spawner.playerSpawnList[0].position,
            spawner.playerSpawnList[0].rotation, 0).GetComponent<PhotonView>();

            Debug.Log("Actor number is " + player.Owner.ActorNumber);

            // The slot is (ActorNumber − 1) modulo the list size, so it wraps. With 4 points,
            // actor 1 gets slot 0, actor 4 gets slot 3 and actor 5 gets slot 0 again.
            player.gameObject.transform.position = spawner.playerSpawnList[(player.Owner.ActorNumber - 1) % spawner.playerSpawnList.Count].position;
            player.gameObject.transform.rotation = spawner.playerSpawnList[(player.Owner.ActorNumber - 1) % spawner.playerSpawnList.Count].rotation;
        }
        else
        {
            PhotonNetwork.Disconnect();
            SceneManager.LoadScene(0);
        }
        return;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SpawnLate()
    {
        // Unlike Start, this takes any TestPlayerSpawn found, without checking its owner.
        spawner = FindObjectOfType<TestPlayerSpawn>();

        if (spawner.playerSpawnList.Count > 0)
        {
            PhotonView player = PhotonNetwork.Instantiate(playerPrefab.name, spawner.playerSpawnList[0].position,
            spawner.playerSpawnList[0].rotation, 0).GetComponent<PhotonView>();

            Debug.Log("Actor number is " + player.Owner.ActorNumber);

            player.gameObject.transform.position = spawner.playerSpawnList[(player.Owner.ActorNumber - 1) % spawner.playerSpawnList.Count].position;
            player.gameObject.transform.rotation = spawner.playerSpawnList[(player.Owner.ActorNumber - 1) % spawner.playerSpawnList.Count].rotation;
        }
        else
        {
            PhotonNetwork.Disconnect();
            SceneManager.LoadScene(0);
        }
        return;
    }
}

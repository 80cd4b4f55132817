using Photon.Pun;
using System.Collections.Generic;
using UnityEngine;

public class TestPlayerSpawn : MonoBehaviour
{
    public List<Transform> playerSpawnList;
    public PhotonView photonView;
    
    // Start is called before the first frame update
    public void Start()
    {
        // Spawners whose owner is not the master client are destroyed through the network.
        if (!photonView.Owner.IsMasterClient)
        {
            PhotonNetwork.Destroy(this.gameObject);
        }

        FindObjectsOfType<TestSpawnLocation>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void CallRPC()
    {
        photonView.RPC("RemoveLowestSpawn", RpcTarget.AllBuffered);
    }

    [PunRPC]
    public void RemoveLowestSpawn()
    {
        playerSpawnList.RemoveAt(0);
    }
}

/*
 * Holds a player's camera, death flag, kill count and nearby resource node for other scripts, and
 * moves the player by a knockback sent as an RPC. The photonView property looks the view up on
 * each use.
 */
using Photon.Pun;
using UnityEngine;

namespace PelriVio.USK.Scripts
{
    public class TestPlayerController : MonoBehaviour
    {
        public GameObject thisCamera;

        public bool isDead;
        public int kills;

        public bool nearGatherNode;
        public ResourceNode gatherNode;

        public PhotonView photonView => GetComponent<PhotonView>();

        public void IncreaseKills()
        {
            kills++;
        }

        //Pushes this player by the knockback on every client.
        public void callKnockRPC(Vector3 knockback)
        {
            photonView.RPC("Knockback", RpcTarget.All, knockback);
        }

        [PunRPC]
        public void Knockback(Vector3 knockback)
        {
            transform.position += knockback;
        }
    }
}

/*
 * Ammo pickup. When a player's TestWeaponController enters the trigger, the rolled amount goes
 * into that player's matching reserve, and the pickup's owner removes the pickup across the
 * network.
 */
using Photon.Pun;
using UnityEngine;

namespace PelriVio.USK.Scripts
{
    public class ItemPickUp : MonoBehaviour
    {
        public enum ammoTypeList {pistolAmmo, rifleAmmo}


        public ammoTypeList ammoType;
        public int minAmmoDrop;
        public int maxAmmoDrop;
        public int ammoToDrop;


        // Start is called before the first frame update
        void Start()
        {
            // Integer Random.Range excludes its upper bound, so +1 makes maxAmmoDrop reachable:
            // min 5 and max 10 give 5 to 10.
            ammoToDrop = Random.Range(minAmmoDrop, maxAmmoDrop+1);

        }


        // Update is called once per frame
        void Update()
        {

        }

        public void OnTriggerEnter(Collider other)
        {
            var player = other.GetComponent<TestWeaponController>();
            // Ammo is added only on the client that controls the entering player. AmmoGained then
            // refreshes the equipped weapon's working reserve.
            if (player && player.gameObject.GetPhotonView().IsMine)
            {
                switch (ammoType)
                {
                    case ammoTypeList.pistolAmmo:
                        player.pistolReserve += ammoToDrop;
                        break;
                    case ammoTypeList.rifleAmmo:
                        player.rifleReserve += ammoToDrop;
                        break;
                }
                player.AmmoGained();
            }

            // Only the pickup's owner destroys it, through PhotonNetwork.Destroy.
            if (player && gameObject.GetPhotonView().IsMine)
            {
                PhotonNetwork.Destroy(gameObject);
            }
        }
    }
}

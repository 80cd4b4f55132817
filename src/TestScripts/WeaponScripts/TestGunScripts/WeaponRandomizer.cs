/*
 * Draws one weapon name per player in the room from allWeapons, without replacement. It then waits
 * until as many TestWeaponController objects exist as there are players and hands the names out in
 * a single pass, in the order FindObjectsOfType returns the controllers. A copy not owned by the
 * master client calls PhotonNetwork.Destroy on itself.
 */
using Photon.Pun;
using System.Collections.Generic;
using UnityEngine;
using PelriVio.USK.Scripts;

public class WeaponRandomizer : MonoBehaviour
{
    public List<string> allWeapons;

    public List<string> weaponOptions;

    private bool weaponsGiven;

    public TestWeaponController[] playerWeapons;

    private PhotonView photonView;

    // Start is called before the first frame update
    void Start()
    {
        photonView = GetComponent<PhotonView>();

        if (!photonView.Owner.IsMasterClient)
        {
            PhotonNetwork.Destroy(gameObject);
        }

        for (int i = 0; i < PhotonNetwork.CurrentRoom.PlayerCount; i++)
        {
            // Removing the drawn entry keeps names from repeating, so allWeapons needs at least as
            // many entries as there are players.
            int rand = Random.Range(0, allWeapons.Count);
            weaponOptions.Add(allWeapons[rand]);
            allWeapons.RemoveAt(rand);            
        }

        playerWeapons = FindObjectsOfType<TestWeaponController>();
    }

    // Update is called once per frame
    void Update()
    {
        // The search is repeated each frame until enough players' controllers have spawned.
        if (playerWeapons.Length < PhotonNetwork.CurrentRoom.PlayerCount)
        {
            playerWeapons = FindObjectsOfType<TestWeaponController>();
        }

        // The i-th controller gets the i-th name, and weaponsGiven limits the hand-out to one
        // pass.
        if (playerWeapons.Length == PhotonNetwork.CurrentRoom.PlayerCount && !weaponsGiven)
        {
            for (int i = 0; i < playerWeapons.Length; i++)
            {
                playerWeapons[i].weaponName = weaponOptions[i];
            }
            weaponsGiven = true;
        }
    }
}

/*
 * A trigger pickup that switches any entering SpellCasting to elementPickup.
 */
using Photon.Pun;
using UnityEngine;

public class SpellPickup : MonoBehaviour
{
    public SpellCasting.SpellElement elementPickup;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnTriggerEnter(Collider other)
    {
        SpellCasting spellCast = other.gameObject.GetComponent<SpellCasting>();
        if (spellCast)
        {
            spellCast.SetElement(elementPickup);
            // The element changes on every client that sees the contact, but only the pickup's
            // owner removes the networked object.
            if (gameObject.GetPhotonView().IsMine)
            {
                PhotonNetwork.Destroy(gameObject);
            }
        }
        
    }
}

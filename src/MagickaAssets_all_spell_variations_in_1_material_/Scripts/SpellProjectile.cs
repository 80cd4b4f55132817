/*
 * A networked spell projectile that moves along its forward axis every frame. On the owning client
 * it explodes either after travelling range units or at its first collision. Hitting a
 * BodyPartCollider sends a damage RPC naming the caster's player view and pushes the target back
 * horizontally. caster must already be set when Start runs, because Start writes the caster's
 * cooldown.
 */
using Photon.Pun;
using UnityEngine;
using PelriVio.USK.Scripts;

public class SpellProjectile : MonoBehaviour
{
    public float speed;
    public float damage;
    public float knockbackDistance;
    public float range;
    private Vector3 startLocation;
    public GameObject explosion;

    public SpellCasting caster;

    public float timeBetweenCasts = 0.5f;

    private bool alreadyHit;

    public AudioClip explosionSound;

    private PhotonView photonView;

    void Start()
    {
        photonView = GetComponent<PhotonView>();
        startLocation = transform.position;
        
        caster.projectileWait = timeBetweenCasts;
    }

    // Update is called once per frame 
    void Update()
    {
        transform.position += transform.forward * speed * Time.deltaTime;

        // Distance is measured in a straight line from the spawn point. Non-owner copies only move
        // and wait for the owner's Destroy.
        if (photonView.IsMine && Vector3.Distance(startLocation, transform.position) >= range)
        {
            PhotonNetwork.Instantiate(explosion.name, transform.position, transform.rotation);
            PhotonNetwork.Destroy(gameObject);
        }
    }

    public void OnCollisionEnter(Collision collision)
    {
        Debug.Log("Collided");

        if (!photonView.IsMine)
        {
            return;
        }

        if (alreadyHit)
        {
            Debug.Log("Already dealt damage");
            return; 
        }

        // Set before the damage step so that further contacts before Destroy takes effect deal no
        // more damage.
        alreadyHit = true;

        Debug.Log("Hit " + collision.collider);

        BodyPartCollider enemyHit = collision.collider.gameObject.GetComponent<BodyPartCollider>();
        if (enemyHit)
        {

            enemyHit.GetComponentInParent<PhotonView>().RPC("TakeDamage", RpcTarget.AllBufferedViaServer, damage,
            caster.player.photonView.ViewID);

            // The direction is not normalized, so the push grows with distance. For example, a
            // target 2 units away with knockbackDistance 3 gets a push of length 6, with y
            // flattened to 0.
            Vector3 knockbackDirection = enemyHit.hp.transform.position - transform.position;
            knockbackDirection.y = 0;
            knockbackDirection *= knockbackDistance;

            if (enemyHit.hp.player)
            {
                enemyHit.hp.player.callKnockRPC(knockbackDirection);
            }
        }

        PhotonNetwork.Instantiate(explosion.name, transform.position, transform.rotation);
        // The explosion sound is played at this position on every client by RPC.
        photonView.RPC("ExplosionSound", RpcTarget.All);

        PhotonNetwork.Destroy(gameObject);
    }

    [PunRPC]
    private void ExplosionSound()
    {
        AudioSource.PlayClipAtPoint(explosionSound, transform.position);
    }


}

/*
 * Holds hit points for players and enemies and applies damage that arrives through the TakeDamage
 * RPC. The first time health drops to zero or below, it marks an attached TestAIController dead,
 * plays the death animation and flags an attached player dead. It also credits the shooter found
 * by the sender's view ID, and on the owning client it asks the master client to spawn loot.
 * Update keeps an AI's state at dead while health stays at or below zero.
 */
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

namespace PelriVio.USK.Scripts
{
    public class TestHealth : MonoBehaviour
    {

        public float health;

        public Animator anim;
        public TestPlayerController player;
        private TestAIController ai;
        
        public bool dropLoot;
        public bool dropAllLoot;
        public List<GameObject> possibleLoot;

        public TestPlayerController lastDamageSource;

        private ScoreTracker scoreTracker;



        PhotonView photonView;
        
        // Start is called before the first frame update
        void Start()
        {
            
            photonView = GetComponent<PhotonView>();
            
            player = GetComponent<TestPlayerController>();
            ai = GetComponent<TestAIController>();

            scoreTracker = FindObjectOfType<ScoreTracker>();
        }

        // Update is called once per frame
        void Update()
        {
            if (health <= 0)
            {
                if (ai)
                {
                    ai.currentState = TestAIController.AIStates.dead;
                }
                

            }
        }

        /// <summary>
        /// Reduces health by value defined in amount 
        /// </summary>
        /// <param name="amount">Value by which health is reduced</param>
        [PunRPC]
        public void TakeDamage(float amount,int damageSourceID)
        {

            // Hits are ignored once health is at or below zero, so the death steps below run only
            // once on each client.
            if (health <= 0)
            {
                return;
            }
           
           
            
            if (ai)
            {
                // Flinch is set even when the hit is then ignored because the AI is already dead.
                anim.SetBool("Flinch",true);
                if (ai.currentState == TestAIController.AIStates.dead)
                {
                    return;
                }
            }
            health -= amount;


            if (health <= 0)
            {
                
                
                // The RPC runs on every client, but only the owner sends the loot request and only
                // the master client spawns it, so one death gives one drop.
                if (dropLoot && photonView.IsMine)
                {
                    if (dropAllLoot)
                    {
                        photonView.RPC("DropAllLoot", RpcTarget.MasterClient);
                    }
                    else
                    {
                        photonView.RPC("DropLoot", RpcTarget.MasterClient);
                    }
               
                }

                if (ai)
                {
                    ai.agent.ResetPath();
                    ai.currentState = TestAIController.AIStates.dead; 
                }
                
                anim.SetBool("Death",true);

                if (player)
                {
                    player.isDead = true;
                }

                // damageSourceID is the shooter's PhotonView ID, which FireWeapon sends as
                // wepPhotonView.ViewID. If no view or no TestPlayerController is found, no kill is
                // credited.
                var sourceView = PhotonView.Find(damageSourceID);
                var killer = sourceView?.GetComponent<TestPlayerController>();

                if (killer)
                {
                    killer.IncreaseKills();
                }
            }
            
        }

        [PunRPC]
        public void SetDamageSource(TestPlayerController damageDealer)
        {
            lastDamageSource = damageDealer;
            
        }

        [PunRPC]
        public void DropLoot()
        {
            // Spawns one random entry by prefab name through Photon, so each entry needs a
            // matching prefab that Photon can load.
            PhotonNetwork.Instantiate(possibleLoot[Random.Range(0,possibleLoot.Count)].name, gameObject.transform.position,gameObject.transform.rotation);

        }

        [PunRPC]
        public void DropAllLoot()
        {
            foreach (var spawnLoot in possibleLoot)
            {
                PhotonNetwork.Instantiate(spawnLoot.name, gameObject.transform.position, gameObject.transform.rotation);
            }

            // Clearing the list makes any later call spawn nothing.
            possibleLoot.Clear();
        }
       
        
        
    }
}

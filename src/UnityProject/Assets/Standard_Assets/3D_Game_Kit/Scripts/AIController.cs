/*
 * Drives a networked enemy through a state machine that Update evaluates each frame, with separate
 * branches for mobs and bosses. Mobs follow their target over the NavMesh and start the Attack
 * coroutine when in range. Bosses turn toward the target and start SmashAttack, which hits every
 * damageable body in a sphere. Damage goes out as a TakeDamage RPC on the victim's PhotonView, and
 * the attacking flag stops a second attack coroutine from starting while one runs. TestHealth sets
 * currentState to dead, after which Update only schedules DestroySelf, and that removes the object
 * through Photon on its owning client.
 */
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;
using UnityEngine.AI;

namespace PelriVio.USK.Scripts
{
    public class TestAIController : MonoBehaviour
    {
        public enum AIType
        {
            mob,
            boss
        }

        public AIType enemyType;

        //AI has four states, wandering, chasing, attacking and dead
        public enum AIStates
        {
            wandering,
            chasing,
            attacking,
            dead
        }

        public AIStates currentState;

        //How long it takes for the zombie to be able to hit again
        public float attackTimer;

        //Locations we should wonder between
        public Transform[] waypoints;
        public Transform currentWaypoint;
        /// <summary>
        /// Cached in Start; every distance check and rotation goes through it.
        /// </summary>
        Transform tf;

        //How close to target until it find a new one
        public float proximityToTarget;

        public NavMeshAgent agent;

        public TestPlayerController[] players;
        public TestPlayerController targetPlayer;

        //How far from the player until it attacks
        public float attackRange;

        public Animator anim;
        
        public float damage;

        /// <summary>
        /// Set from the start to the end of an attack coroutine; Update starts no new attack while
        /// it is true.
        /// </summary>
        public bool attacking;

        public WorldManager worldManager;

        /// <summary>
        /// Delay in seconds before DestroySelf runs once the state is dead.
        /// </summary>
        public float deathTime;

        /// <summary>
        /// Radius of the sphere SmashAttack checks around the boss.
        /// </summary>
        public float smashSize;

        public SkinnedMeshRenderer mesh;
        public Material[] materialOptions;

        /// <summary>
        /// Within this distance the enemy rotates to face its target.
        /// </summary>
        public float lookAtRange;

        // Start is called before the first frame update
        void Start()
        {
            Debug.Log("Zombie Woke Up");

            worldManager = FindObjectOfType<WorldManager>();
            if (worldManager)
            {
                waypoints = worldManager.waypoints;
            }
            
            //Get the target and the NavigationMeshAgent
            agent = GetComponent<NavMeshAgent>();
            tf = GetComponent<Transform>();
            // Integer Random.Range excludes its upper bound, so the index stays inside the array.
            // Start needs at least one waypoint, one material option and one TestPlayerController
            // in the scene, otherwise the indexing throws.
            currentWaypoint = waypoints[Random.Range(0,waypoints.Length)];
            agent.SetDestination(currentWaypoint.position);
            anim = GetComponent<Animator>();

            mesh.material = materialOptions[Random.Range(0, materialOptions.Length)];

            // players is filled only here, so players who appear later are chosen only if handed
            // over through ChasePlayer.
            players = FindObjectsOfType<TestPlayerController>();
            targetPlayer = players[Random.Range(0,players.Length)];
            // Every enemy starts out chasing, whatever state the inspector held. The waypoint
            // destination set above matters only once it falls back to wandering.
            currentState = AIStates.chasing;
        }

        // Update is called once per frame
        void Update()
        {
           

            // While dead, this runs every frame. Each pass schedules DestroySelf deathTime seconds
            // later and skips all movement and attacks.
            if (currentState == AIStates.dead)
            {
                Invoke("DestroySelf", deathTime);
                return;
            }
            
            if (enemyType == AIType.mob)
            {
            
                switch (currentState)
                {
                    case AIStates.wandering:

                        anim.SetBool("Move", true);
                        anim.SetBool("Run", false);

                        // Once the enemy is within proximityToTarget of the waypoint, a new random
                        // one is chosen, which may be the same waypoint again.
                        if (Vector3.Distance(currentWaypoint.position, tf.position) < proximityToTarget)
                        {
                            currentWaypoint = waypoints[Random.Range(0, waypoints.Length)];
                            agent.SetDestination(currentWaypoint.position);
                        }

                        break;
                    case AIStates.chasing:
                        
                        //Set the target of the navigation agent to the player position

                        if (targetPlayer.isDead)
                        {
                            agent.ResetPath();

                            // With a single player there is no one else to chase, so the mob goes
                            // back to wandering. break leaves the switch and skips the chase steps
                            // below.
                            if (players.Length == 1)
                            {
                                currentState = AIStates.wandering;
                                agent.SetDestination(currentWaypoint.position);
                                break;
                            }
                            
                            else
                            {
                                // FindNewTarget replaces targetPlayer, so the lines below already
                                // chase the new player in this same frame.
                                FindNewTarget(targetPlayer);
                            }
                            
                        }
                    
                        agent.SetDestination(targetPlayer.transform.position);
                        anim.SetBool("Run", true);

                        if (Vector3.Distance(targetPlayer.transform.position, tf.position) <= lookAtRange)
                        {
                            tf.LookAt(targetPlayer.transform.position);
                        }
                        
                        
                        //If close enough, attack
                        if (Vector3.Distance(targetPlayer.transform.position, tf.position) <= attackRange && !attacking)
                        {
                            StartCoroutine(Attack());
                        }
                        
                        
                        break;
                    // Nothing in this class sets the attacking state, and in that state a mob does
                    // nothing.
                    case AIStates.attacking:

                        
                        break;
                }
            }

            else if (enemyType == AIType.boss)
            {
                switch (currentState)
                {
                    case AIStates.wandering:

                        anim.SetBool("Move", true);
                        anim.SetBool("Run", false);

                        if (Vector3.Distance(currentWaypoint.position, tf.position) < proximityToTarget)
                        {
                            currentWaypoint = waypoints[Random.Range(0, waypoints.Length)];
                            agent.SetDestination(currentWaypoint.position);
                        }

                        break;
                    case AIStates.chasing:

                        // Boss chasing sets no NavMesh destination, so the agent keeps whatever
                        // path it already had. The boss turns toward the target every frame,
                        // whatever lookAtRange is.
                        tf.LookAt(targetPlayer.transform);
                        anim.SetBool("Run", true);

                        if (Vector3.Distance(targetPlayer.transform.position, tf.position) <= lookAtRange)
                        {
                            tf.LookAt(targetPlayer.transform.position);
                            Debug.Log("Look at the player");
                        }
                        

                        //If close enough, attack
                        if (Vector3.Distance(targetPlayer.transform.position, tf.position) <= attackRange && !attacking)
                        {
                            StartCoroutine(SmashAttack());
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Lets other code hand the enemy a target; the GameObject must carry a
        /// TestPlayerController.
        /// </summary>
        public void ChasePlayer(GameObject target)
        {
            targetPlayer = target.GetComponent<TestPlayerController>();
            currentState = AIStates.chasing;
        }

        public IEnumerator Attack()
        {
            tf.LookAt(targetPlayer.transform.position);
            attacking = true;
            anim.SetBool("Attack", true);

            
            // Damage is decided only after attackTimer seconds. Distance and death are checked
            // again then, so a player who left attackRange in the meantime takes no damage.
            yield return new WaitForSeconds(attackTimer);
            if (Vector3.Distance(targetPlayer.transform.position, tf.position) <= attackRange && currentState!=AIStates.dead)
            {
                var attackedPlayerPhotonView =targetPlayer.GetComponent<PhotonView>();
                Debug.Log(attackedPlayerPhotonView);
                // AllBuffered runs TakeDamage on every client and keeps the call for clients that
                // join later.
                attackedPlayerPhotonView.RPC("TakeDamage", RpcTarget.AllBuffered, damage, null);

            }
            attacking = false;
            anim.SetBool("Attack", false);

        }

        /// <summary>
        /// Draws random players until one differs from currentTarget, retrying by recursion. The
        /// call in Update sits behind the single-player check, so another player is there to pick.
        /// </summary>
        public void FindNewTarget(TestPlayerController currentTarget)
        {
            var newTarget = players[Random.Range(0, players.Length)];
            if (newTarget == currentTarget)
            {
                FindNewTarget(targetPlayer);
                return;
            }

            targetPlayer = newTarget;

        }

        public IEnumerator SmashAttack()
        {
            
            attacking = true;
            anim.SetBool("SmashAttack", true);

            yield return new WaitForSeconds(attackTimer);
            // After the wait, every collider within smashSize of the boss is collected. Only
            // non-trigger colliders that have both a Rigidbody and a TestHealth receive
            // TakeDamage.
            Collider[] colliders = Physics.OverlapSphere(tf.position, smashSize);

            foreach (Collider nearbyObject in colliders)
            {
                if (!nearbyObject.isTrigger && nearbyObject.GetComponent<Rigidbody>())
                {
                    Debug.Log("EXPLOSION!" + nearbyObject.gameObject);
                    if (nearbyObject.GetComponent<TestHealth>())
                    {
                        nearbyObject.GetComponent<PhotonView>().RPC("TakeDamage", RpcTarget.AllBuffered, damage, null);
                    }
                            
                }
                        
            }

            attacking = false;
            anim.SetBool("SmashAttack", false);

        }

        public void DestroySelf()
        {
            // Only the owning client destroys the networked object; the other clients lose it when
            // Photon relays that destruction.
            if (gameObject.GetPhotonView().IsMine)
            {
                PhotonNetwork.Destroy(gameObject);
            }
        }
    }
}

/*
 * Gathering spot: a TestPlayerController that enters the trigger is told it is near this node, and
 * the node rolls how much it will give.
 */
using UnityEngine;

namespace PelriVio.USK.Scripts
{
    public class ResourceNode : MonoBehaviour
    {

        public enum resourceTypes {metal, wood, stone}

        public float timeToGather;
        public resourceTypes nodeType;

        public int minAmount;
        public int maxAmount;
        public int amountToGive;

        // Start is called before the first frame update
        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {
            
        }

        public void OnTriggerEnter(Collider other)
        {
            var player = other.GetComponent<TestPlayerController>();
            if (player)
            {
                player.nearGatherNode = true;
                player.gatherNode = this;
                // Rerolled on every entry; the +1 makes maxAmount inclusive.
                amountToGive = Random.Range(minAmount, maxAmount+1);
            }
        }
    }
}

using UnityEngine;

namespace PelriVio.USK.Scripts
{
    public class ItemDrops : MonoBehaviour
    {
        public GameObject[] prefabsToDrop;

        // Start is called before the first frame update
        void Start()
        {
            Random.Range(0, prefabsToDrop.Length);
        }

        // Update is called once per frame
        void Update()
        {

        }

    }
}

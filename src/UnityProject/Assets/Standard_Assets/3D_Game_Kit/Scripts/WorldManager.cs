using UnityEngine;

namespace PelriVio.USK.Scripts
{
    public class WorldManager : MonoBehaviour
    {
        //Locations the AI wanders between
        public Transform[] waypoints;
    }
}

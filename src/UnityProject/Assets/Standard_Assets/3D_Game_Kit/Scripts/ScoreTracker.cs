using UnityEngine;

namespace PelriVio.USK.Scripts
{
    public class ScoreTracker : MonoBehaviour
    {
    }
}

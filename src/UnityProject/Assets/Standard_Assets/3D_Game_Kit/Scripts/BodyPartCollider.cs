using UnityEngine;

namespace PelriVio.USK.Scripts
{
    public class BodyPartCollider : MonoBehaviour
    {
        public TestHealth hp;

        //Damage taken through this part is multiplied by this.
        public float damageMultiplayer = 1f;
    }
}

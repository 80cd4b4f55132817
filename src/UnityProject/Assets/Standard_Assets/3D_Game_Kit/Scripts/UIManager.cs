/*
 * Shows ammo as clip then reserve, so 12 and 24 read "12 / 24".
 */
using UnityEngine;
using UnityEngine.UI;

namespace PelriVio.USK.Scripts
{
    public class TestUIManager : MonoBehaviour
    {
        public Text ammoText;

        public void UpdateAmmo(int inClip, int reserve)
        {
            ammoText.text = inClip + " / " + reserve;
        }
    }
}

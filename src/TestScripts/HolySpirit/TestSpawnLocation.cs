using Photon.Pun;
using UnityEngine;

/// <summary>
/// Has no behaviour of its own. TestPlayerSpawn searches for objects that carry it.
/// </summary>
public class TestSpawnLocation : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

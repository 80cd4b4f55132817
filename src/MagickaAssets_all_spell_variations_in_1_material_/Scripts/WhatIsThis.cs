using Photon.Pun;
using UnityEngine;

/// <summary>
/// Logs the object of every collision this object receives.
/// </summary>
public class WhatIsThis : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnCollisionEnter(Collision collision)
    {
        Debug.Log(collision.collider.gameObject);
    }
}

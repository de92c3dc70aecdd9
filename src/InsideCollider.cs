/*
 * Reports the first touch of a ring's inner trigger against the stick to GameManager.
 */
using UnityEngine;

public class InsideCollider : MonoBehaviour {

    public bool triggeredInside = false;

    void Start()
    {

    }
    void Update()
    {
     
    }

    void OnTriggerEnter(Collider collider)
    {
        // triggeredInside limits this to once per ring until PoolSpawn clears it.
        if (collider.tag == "stick" && !triggeredInside)
        {
            
            triggeredInside = true;

            GameManager.gameManagerInstance.insideColision = true;
        }

    }

   
}

/*
 * Acts on the first TopCollider contact only: it marks itself triggered, then calls GameManager's
 * spawnNewRing and SclaeStick if insideColision is true.
 */
using UnityEngine;

public class BottonCollider : MonoBehaviour {

    public bool triggered = false;

    void OnTriggerEnter(Collider collider)
    {
        if (collider.tag == "TopCollider" && !triggered)
        {
            triggered = true;

            if (GameManager.gameManagerInstance.insideColision)
            {
                GameManager.gameManagerInstance.spawnNewRing();
                GameManager.gameManagerInstance.SclaeStick();
            }
        }
    }
}

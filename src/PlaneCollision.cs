/*
 * Ends the game when a ring part enters this trigger.
 */
using UnityEngine;

public class PlaneCollision : MonoBehaviour {

    public AudioClip Fall_FailSound;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }


    void OnTriggerEnter(Collider collider)
    {

        // Ring parts match by tag or by the name Ring; while the game runs, the fail sound plays,
        // the collider's parent is destroyed and GameOver is called.
        if (collider.gameObject.tag == "Mesh" || collider.gameObject.name == "Ring" || collider.gameObject.tag == "TopCollider" || collider.gameObject.tag == "BottomCollider")
        {
            if(!GameManager.gameManagerInstance.isGameOver)
            {
                GameManager.gameManagerInstance.PlaySound(Fall_FailSound);
                Destroy(collider.transform.parent.gameObject);
                GameManager.gameManagerInstance.GameOver();
            }
        }

    }

}

/*
 * Slides a ring between -2 and 2 while isRotating is set: along x when GameManager.count is even,
 * along z when it is odd, matching where spawnNewRing places the ring.
 */
using UnityEngine;

public class MovePingPong : MonoBehaviour {
    public bool isRotating = true;
    public float speed = 5f;
    bool dirRight = true;

    // Use this for initialization
    void Start ()
    {
	    
	}
	
	// Update is called once per frame
	void Update ()
    {
        

        if (isRotating)
        {
            if(GameManager.gameManagerInstance.count% 2==0)
            {
                if (dirRight  == true)
                {
                    // Translate works in local space; spawnNewRing resets rotation to identity, so
                    // local and world axes agree.
                    transform.Translate(Vector2.right * speed * Time.deltaTime);
                }
                else if (dirRight == false)
                {
                    transform.Translate(-Vector2.right * speed * Time.deltaTime);
                }

                // Bounds are checked after moving, so the ring can pass 2 or -2 by one frame's
                // step before turning.
                if (transform.position.x >= 2)
                {
                    dirRight = false;
                }
                if (transform.position.x <= -2)
                {
                    dirRight = true;
                }
            }
            else
            {
                if (dirRight == true)
                {
                    // Here dirRight true means moving toward -z, so it is set true at z >= 2 and
                    // false at z <= -2.
                    transform.Translate(Vector3.back * speed * Time.deltaTime);
                }
                else if (dirRight == false)
                {
                    transform.Translate(-Vector3.back * speed * Time.deltaTime);
                }

                if (transform.position.z>= 2)
                {
                    dirRight = true;
                }
                if (transform.position.z <= -2)
                {
                    dirRight = false;
                }
            }


            
        }

}
}

using UnityEngine;

public class MovePendulum : MonoBehaviour {

    public float speed = 2;
    public float angle = 20; // Angle left/right of start

    float elapsedTime;
    Quaternion qStart;
    Quaternion qEnd;


    // Use this for initialization
    void Start()
    {
        qStart = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, angle);
        qEnd = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, -angle);

    }

    // Update is called once per frame
    void Update()
    {
        // Make our time go
        elapsedTime += Time.deltaTime;

        // Lerp between each endpoint, using a sine function to make our value (0-1)
        transform.rotation = Quaternion.Lerp(qStart, qEnd, (Mathf.Sin(elapsedTime * speed + Mathf.PI / 2) + 1) / 2);
    }
}

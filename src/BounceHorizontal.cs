/*
 * Moves the object back and forth on its local x axis between leftPos and rightPos at speed units
 * per second.
 */
using UnityEngine;

public class BounceHorizontal : MonoBehaviour
{

    public float speed = 5.0f;
    public bool goingLeft = true;

    public float leftPos = -5.0f;
    public float rightPos = 5.0f;


    // Update is called once per frame
    void Update()
    {
        if(goingLeft)
        {
            this.transform.localPosition += Vector3.left * speed * Time.deltaTime;
            // The turn happens after the step, so the object can pass a bound by one frame's
            // movement, about 0.08 at speed 5 and 60 fps.
            if(this.transform.localPosition.x <= leftPos)
            {
                this.goingLeft = false;
            }
        }
        else
        {
            this.transform.localPosition += Vector3.right * speed * Time.deltaTime;
            if(this.transform.localPosition.x >= rightPos)
            {
                this.goingLeft = true;
            }
        }
    }
}

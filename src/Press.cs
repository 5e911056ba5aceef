/*
 * Moves the object back and forth along its local x axis. It goes right until x reaches maxX, then
 * left until x reaches minX, then pauses four seconds before repeating.
 */
using UnityEngine;
using System.Collections;

public class Press : MonoBehaviour
{
    public float maxX;
    public float minX;
    bool goingRight;
    bool started;

    public float speed;

    void Start()
    {
        started = true;
        goingRight = true;
    }

    private void Update()
    {
        if (started)
            if (goingRight)
            {
                // Scaling by Time.deltaTime keeps the speed in units per second, whatever the
                // frame rate.
                transform.localPosition += Vector3.right * speed * Time.deltaTime;
                if (transform.localPosition.x >= maxX)
                    goingRight = false;
            }
            else
            {
                transform.localPosition += Vector3.left * speed * Time.deltaTime;
                if (transform.localPosition.x <= minX)
                {
                    goingRight = true;
                    // Clearing started stops all movement in Update until the Timer coroutine sets
                    // it again.
                    started = false;
                    transform.localPosition = new Vector3(-6.35f,transform.localPosition.y, transform.localPosition.z);
                    StartCoroutine(Timer());
                }
            }
    }

    IEnumerator Timer()
    {
        yield return new WaitForSeconds(4f);
        started = true;
    }
}

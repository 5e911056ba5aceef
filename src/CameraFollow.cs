/*
 * Keeps the camera on TheBall, clamping x and y to the set bounds and keeping its own z.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{

    private GameObject ball;
    public float minX;
    public float maxX;
    public float minY;
    public float maxY;
    

	void Start ()
	{
        ball = GameObject.Find("TheBall");
    }

    // Update is called once per frame
	void Update ()
	{
	    
	}

    /// <summary>
    /// LateUpdate runs after this frame's Update calls, so the camera uses the ball's position from
    /// this frame.
    /// </summary>
    void LateUpdate()
    {
        if (ball != null)
        {
            Vector3 ballPos = ball.transform.position;
            float posX = ballPos.x < minX ? minX : ballPos.x > maxX ? maxX : ballPos.x;
            float posY = ballPos.y < minY ? minY : ballPos.y > maxY ? maxY : ballPos.y;
            this.transform.position = new Vector3(posX, posY, this.transform.position.z);
        }
    }
}

/*
 * On start, moves the object named TheBall to this block's start marker and sets its colour
 * animation from gravityType: 1 blue, 2 yellow, and any other value changes nothing.
 */
using UnityEngine;

public class BlockStart : MonoBehaviour
{

    public GameObject ballStartPosition;
    public int gravityType;

    // Use this for initialization
    void Start()
    {
        GameObject ball = GameObject.Find("TheBall"); 
        if(ball != null)
        {
            // Local coordinates are copied, so ball and marker line up only when their parents
            // share the same frame.
            ball.transform.localPosition = this.ballStartPosition.transform.localPosition;
            Animator animator= ball.GetComponent<Animator>();
            switch (gravityType)
            {
                case 1:
                    animator.Play("ToBlueBall");
                    break;

                case 2:
                    animator.Play("ToYellowBall");
                    break;
            }
           
        }
    }
}

/*
 * Changes a ball's colour animation when it enters this trigger: blue when toBlue is set, red
 * otherwise.
 */
using UnityEngine;

public class BallTransformGravity : MonoBehaviour
{

    public bool toBlue = false;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Ball")
        {
            Animator animator = other.gameObject.GetComponent<Animator>();
            if (toBlue)
            {
                animator.Play("ToBlueBall");
            }
            else
            {
                animator.Play("ToRedBall");
            }
        }
    }
}

/*
 * Flips this body's gravity every 4 seconds, red while falling and light blue while rising,
 * through two coroutines that start each other.
 */
using UnityEngine;
using System.Collections;

public class ChangeGravity : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        StartCoroutine(this.goDown());
    }

    IEnumerator goUp()
    {
        this.gameObject.GetComponent<Rigidbody2D>().gravityScale = -1;
        this.gameObject.GetComponent<SpriteRenderer>().color = new Color(0f, 0.75f, 1f);
        yield return new WaitForSeconds(4f);
        StartCoroutine(this.goDown());
    }

    IEnumerator goDown()
    {
        this.gameObject.GetComponent<Rigidbody2D>().gravityScale = 1;
        this.gameObject.GetComponent<SpriteRenderer>().color = Color.red;
        yield return new WaitForSeconds(4f);
        StartCoroutine(this.goUp());
    }
}

/*
 * Reacts only to colliders tagged Ball, AuxBall2 or OtherBall: it hides itself, plays the sound
 * and opens whichever doors are assigned.
 */
using UnityEngine;

public class PressButton : MonoBehaviour
{
    public Sprite unpressedSprite;

    public AudioClip sound;

    public GameObject door;

    public GameObject door2;

    public void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.tag != "Ball" && collider.gameObject.tag != "AuxBall2" && collider.gameObject.tag != "OtherBall")
            return;

        // Once deactivated, the button receives no further triggers, so it fires only once.
        gameObject.SetActive(false);
        AudioSource.PlayClipAtPoint(sound, Vector3.zero);

        if (door != null)
            door.GetComponent<OpenDoor>().OpenTheDoor();
        if (door2 != null)
            door2.GetComponent<OpenDoor>().OpenTheDoor();
    }

}

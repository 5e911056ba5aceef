/*
 * On contact with a ball, pushes it with an impulse along this object's up vector and plays a
 * sound on a temporary object.
 */
using UnityEngine;

public class Bounce : MonoBehaviour
{

    public float magnitude;
    public AudioClip clip;

    void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.tag == "Ball" || other.gameObject.tag == "OtherBall")
        {
            Rigidbody2D rgb = other.gameObject.GetComponent<Rigidbody2D>();
            rgb.AddForce(this.gameObject.transform.up * magnitude, ForceMode2D.Impulse);
            this.Play2DClipAtPoint();
        }
    }

    public void Play2DClipAtPoint()
    {
        // The temporary object is destroyed after the clip length; spatialBlend 0 makes the sound
        // fully 2D.
        GameObject tempGO = new GameObject("TempAudio");
        AudioSource aSource = tempGO.AddComponent<AudioSource>();
        aSource.clip = clip;
        aSource.volume = 1.0F;
        aSource.spatialBlend = 0F;
        aSource.Play();
        Object.Destroy(tempGO, clip.length);
    }
}

/*
 * Spins the object around its z axis at speed degrees per second: counter-clockwise when only
 * leftSpin is set, clockwise when only rightSpin is set. Setting stopSpin or startSpin starts an
 * iTween that eases speed through updateValue to zero or to startSpeed. While stopping, the spin
 * stops once it is slow and near an upright angle.
 */
using UnityEngine;

public class AlwaysSpin : MonoBehaviour {

    public float startSpeed = 600;
    public float speed = 100;
    public float animationTime;
    public bool rightSpin = true;
    public bool leftSpin = false;
    public bool stopSpin = false;
    public bool startSpin = false;
    private bool isStopping = false;
	
	// Update is called once per frame
	void Update () {
        // If both directions are set, or neither, the object doesn't turn.
        if (this.leftSpin && !this.rightSpin)
        {
            transform.Rotate(Vector3.forward * speed * Time.deltaTime);
        }
        if (!this.leftSpin && this.rightSpin)
        {
            transform.Rotate(-Vector3.forward * speed * Time.deltaTime);
        }
        // The flags are one-shot triggers: each is cleared here so its tween starts only once.
        if (this.stopSpin)
        {
            this.stopSpin = false;
            this.StartCoroutine("stopTween");
        }
        if (this.startSpin)
        {
            this.startSpin = false;
            this.StartCoroutine("startTween");
        }
    }

    /// <summary>
    /// Called by iTween each frame. Below 200 while stopping, it stops early when the Euler angles
    /// lie within 1 unit of 0, 180 or 360 on z; x and y count in the distance too.
    /// </summary>
    void updateValue(float value)
    {
        speed = value;
        if (this.isStopping && value < 200)
        {
            if (Vector3.Distance(this.transform.eulerAngles, Vector3.zero) < 1 || Vector3.Distance(this.transform.eulerAngles, new Vector3(0, 0, 360)) < 1 || Vector3.Distance(this.transform.eulerAngles, new Vector3(0, 0, 180)) < 1)
            {
                speed = 0;
                iTween.Stop(gameObject);
            }
        }
    }

    private System.Collections.IEnumerator startTween()
    {
        this.isStopping = false;
        // Any running tween is stopped, and the short wait lets it end before the new tween starts
        // from the current speed.
        iTween.Stop(gameObject);
        yield return new WaitForSeconds(0.1f);
        iTween.ValueTo(gameObject, iTween.Hash("from", speed, "to", startSpeed, "time", this.animationTime, "onupdate", "updateValue", "onupdatetarget", gameObject));
    }

    private System.Collections.IEnumerator stopTween()
    {
        this.isStopping = true;
        iTween.Stop(gameObject);
        yield return new WaitForSeconds(0.1f);
        iTween.ValueTo(gameObject, iTween.Hash("from", speed, "to", 0, "time", this.animationTime, "onupdate", "updateValue", "onupdatetarget", gameObject));
    }
}

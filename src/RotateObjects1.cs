/*
 * A press-and-hold direction button. Pressing turns drawing off and spins every AlwaysSpinObjects
 * object one way, and releasing stops them and turns drawing back on.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RotateObjects1 : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

	public int type; // 0 --> Left | 1 --> Right  
	
	public void OnPointerDown(PointerEventData eventData)
	{
        // Disable the drawing during spinning
        DrawingManager.drawingEnabled = false;

		GameObject[] spinObjects = GameObject.FindGameObjectsWithTag("AlwaysSpinObjects");

		foreach (GameObject ball in spinObjects) {
			AlwaysSpin spin = ball.GetComponent<AlwaysSpin> ();
			spin.enabled = true;
            // Any type other than 0 counts as right. Both flags are set, so the previous direction
            // does not linger.
            if (type == 0)
            {
                spin.leftSpin = true;
                spin.rightSpin = false;
            }
			else {
				spin.rightSpin = true;
				spin.leftSpin = false;
			}
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
        // Enable drawing area
        DrawingManager.drawingEnabled = true;

        GameObject[] spinObjects = GameObject.FindGameObjectsWithTag("AlwaysSpinObjects");

		foreach (GameObject ball in spinObjects) {
			// Only enabled is cleared here; the direction flags keep their last values.
			ball.GetComponent<AlwaysSpin> ().enabled = false;
		}
	}

}

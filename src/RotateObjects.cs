/*
 * While the pointer is held on this UI element, every object tagged AlwaysSpinObjects has its
 * AlwaysSpin component enabled. Releasing disables them again.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RotateObjects : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	
	public void OnPointerDown(PointerEventData eventData)
	{
		GameObject[] spinObjects = GameObject.FindGameObjectsWithTag("AlwaysSpinObjects");

		foreach (GameObject ball in spinObjects) {
			ball.GetComponent<AlwaysSpin> ().enabled = true;
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
        // The tag is looked up again, so objects found at release need not match those found at
        // press.
        GameObject[] spinObjects = GameObject.FindGameObjectsWithTag("AlwaysSpinObjects");

		foreach (GameObject ball in spinObjects) {
			ball.GetComponent<AlwaysSpin> ().enabled = false;
		}
	}

}

/*
 * Turns on the drawing eraser: EnableEraser finds the object named DrawingManager, sets its
 * deleting flag and tints this button's Image with activeColor, while DisableEraser sets
 * inactiveColor.
 */
using UnityEngine;
using UnityEngine.UI;

public class EraseButton : MonoBehaviour
{
    public Color activeColor = new Color(1f, 0.4f, 0.4f);
    public Color inactiveColor = Color.white;

    public void EnableEraser()
    {
        DrawingManager manager = GameObject.Find("DrawingManager").GetComponent<DrawingManager>();
        manager.deleting = true;
        GetComponent<Image>().color = activeColor;
    }

    public void DisableEraser()
    {
        GetComponent<Image>().color = inactiveColor;
    }
}

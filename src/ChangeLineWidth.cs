/*
 * Links a UI slider to the drawing line width: it loads the saved width into DrawingManager and
 * the slider, and writes it back when the slider moves. A preview bar shows the width.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeLineWidth : MonoBehaviour
{

    public GameObject line;
    public Slider slider;

	// Use this for initialization
	void Start () {
        DrawingManager manager = GameObject.Find("DrawingManager").GetComponent<DrawingManager>();
        line.GetComponent<Image>().color = manager.colorStart;
        float width = PlayerPrefs.GetFloat("line_width", 0.2f);
        manager.widthStart = width;
        manager.widthEnd = width;
        // Maps width 0.1 to 0.367 onto slider 0 to 1. The default 0.2 gives about 0.37, and the
        // bar height becomes 40 × 0.37 + 10, about 25.
        float normWidth = (width - 0.1f) / 0.267f;
        slider.value = normWidth;
        RectTransform rt = line.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, 40*normWidth + 10);
    }

    public void ValueChangeCheck()
    {
        RectTransform rt = line.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, 40*slider.value + 10);
        DrawingManager manager = GameObject.Find("DrawingManager").GetComponent<DrawingManager>();
        // The inverse of the Start mapping: slider 1 gives width 0.367 and slider 0 gives 0.1,
        // saved as "line_width".
        float width = 0.267f * slider.value + 0.1f;
        manager.widthStart = width;
        manager.widthEnd = width;
        PlayerPrefs.SetFloat("line_width", width);
    }
	
}

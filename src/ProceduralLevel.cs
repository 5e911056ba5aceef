/*
 * Builds a level from a text code by placing block prefabs left to right. It then fits the
 * background, the camera's right limit, the borders and their colliders to the total width.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ProceduralLevel : MonoBehaviour {
	public const string LEVEL_ID = "level_id";
	public string levelId; // levelId en el formato defefinido en Editor.cs
	public GameObject[] blocks;
	public GameObject backgroundQuad;
	public GameObject borderRight;
	public GameObject borderTop;
	public GameObject borderBottom;

	public GameObject borderRightCollider;
	public GameObject borderTopCollider;
	public GameObject borderBottomCollider;

	public GameObject camera;

	private const int margin = 4;
	// Use this for initialization
	void Start () {
		// A custom level stored in PlayerPrefs takes precedence over the inspector levelId. The
		// key is deleted at once, so it applies to a single load only.
		string levelString = PlayerPrefs.GetString(LEVEL_ID, string.Empty); // CUSTOM LEVEL
		PlayerPrefs.DeleteKey (LEVEL_ID);
		if (levelString != string.Empty) {
		} else if (levelId != string.Empty) {
			levelString = levelId;
		} else {
			Debug.LogError ("NO LEVEL ID DEFINED");
			SceneManager.LoadScene("Scenes/Level1");
			return;
		}
		int posx = 0;
		// Divides the levels
		string[] levels = levelString.Split (':');
		foreach (string level in levels) 
		{
			Debug.Log ("Level: " + level);
			// Divides the modifiers
			string[] modifiers = level.Split('-');
			Debug.Log ("MODIFIER: " + modifiers [0]);
			// The first field must parse as an int inside the blocks array, otherwise int.Parse or
			// the indexing throws.
			GameObject block = Instantiate (blocks [int.Parse (modifiers [0])], new Vector3 (posx, 0, 0), Quaternion.identity, gameObject.transform);
			bool changedLength = false;
			if (modifiers.Length > 1) {
				for (int i = 1; i < modifiers.Length; i++) {
					// "N" leaves posx unchanged, "*" is ignored, and an integer is added to posx.
					// Either "N" or an integer skips adding the block's own length. For
					// "0:3-N:1-5", block 0 sits at 0, block 3 at block 0's length, block 1 at that
					// same x, and posx then moves 5 further.
					switch (modifiers [i]) {
						case "N":
						changedLength = true;
						break;
						case "*":
						break;
						default:
						int result;
						bool parsed = int.TryParse (modifiers [i], out result);
						if (parsed) {
							posx += result;
							changedLength = true;
						}
						break;
					}
				}
			}

			// Aumento la x, el tamaño del bloque viejo (si no estaba definido en el modificador)
			if (!changedLength) {
				posx += block.GetComponent<BlockInfo>().length;
			}
		}
		Debug.Log ("POSX " + posx);
		// Counts the 22-unit background tiles needed for the width plus a margin on each side. For
		// example, posx 36 gives ceil(44/22) = 2, so a scale of 2 and a texture repeat of 4.
		int mod = Mathf.CeilToInt ((posx + margin * 2) / 22.0f);
		backgroundQuad.transform.parent.localScale = new Vector3 (mod, 1, 1);
		backgroundQuad.GetComponent<MeshRenderer> ().material.mainTextureScale = new Vector2 (mod * 2, 1);
		CameraFollow followScript = camera.GetComponent<CameraFollow> ();
		followScript.maxX = posx - followScript.minX;
		Vector3 borderRightPos = borderRight.transform.localPosition;

		borderRight.transform.localPosition = new Vector3 (posx - 0.06f, borderRightPos.y, borderRightPos.z);
		borderTop.transform.localScale = new Vector3 (posx + 0.12f, 0.12f, 1);
		borderBottom.transform.localScale = new Vector3 (posx + 0.12f, 0.12f, 1);

		Vector3 borderRightCollPos = borderRightCollider.transform.localPosition;
		borderRightCollider.transform.localPosition = new Vector3 (posx + 5, borderRightCollPos.y, 0);

		Vector3 borderTopCollPos = borderTopCollider.transform.localPosition;
		// The top and bottom colliders are centred on the level and sized 8 units wider than it.
		borderTopCollider.transform.localPosition = new Vector3 (posx / 2f, borderTopCollPos.y, 0);
		borderTopCollider.GetComponent<BoxCollider2D> ().size = new Vector2 (posx + 8, 5);

		Vector3 borderBotCollPos = borderBottomCollider.transform.localPosition;
		borderBottomCollider.transform.localPosition = new Vector3 (posx / 2f, borderBotCollPos.y, 0);
		borderBottomCollider.GetComponent<BoxCollider2D> ().size = new Vector2 (posx + 8, 5);
	}
}

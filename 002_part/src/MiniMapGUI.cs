/*
 * Draws the minimap render texture through its material as a square with sides of length size. It
 * sits in the top-right corner, 10 pixels in from both edges, and is drawn only during repaint
 * events.
 */
using UnityEngine;

public class MiniMapGUI : MonoBehaviour {
	public RenderTexture miniMapTexture;
	public Material miniMapMaterial;
	float offerset = 10f;
	public float size = 256;

	// Use this for initialization
	void Awake () {
		offerset = 10f;
	}
	
	// Update is called once per frame
	void Update () {
	}

	void Start() {
		
	}

	void OnGUI() {
		if (UnityEngine.Event.current.type == UnityEngine.EventType.Repaint ) {
			UnityEngine.Graphics.DrawTexture( new UnityEngine.Rect( UnityEngine.Screen.width - size - offerset, offerset  , size, size),
				miniMapTexture, miniMapMaterial);
		}
	}
}

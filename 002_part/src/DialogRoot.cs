/*
 * Binds the dialog Canvas to the Camera on the object that Extension.GetChildByName returns for
 * "UICamera", then lets callers switch between camera-space and overlay rendering.
 */
using UnityEngine;
using ExtensionPlugins;

public class DialogRoot : Singleton<DialogRoot>
{
	void Awake ()
	{
		// If the lookup returns null, worldCamera keeps its previous value.
		if (Extension.GetChildByName (null, "UICamera", false) != null) {
			GetComponent<Canvas> ().worldCamera = Extension.GetChildByName (null, "UICamera", false).GetComponent<Camera> ();
		}
	}

	public void SetRenderModeToCamera ()
	{
		GetComponent<Canvas> ().renderMode = RenderMode.ScreenSpaceCamera;

		if (Extension.GetChildByName (null, "UICamera", false) != null) {
			GetComponent<Canvas> ().worldCamera = Extension.GetChildByName (null, "UICamera", false).GetComponent<Camera> ();
		}
	}

	public void SetRenderModeToOverlay ()
	{
		GetComponent<Canvas> ().renderMode = RenderMode.ScreenSpaceOverlay;
		// Overlay mode ignores worldCamera, and a sortingOrder of 10000 draws this canvas above
		// overlay canvases with a lower order.
		GetComponent<Canvas> ().sortingOrder = 10000;
	}
}

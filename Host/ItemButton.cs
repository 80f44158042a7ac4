// The Host's press on an item button of the match HUD: what the EventSystem hands that button.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public static class ItemButton
{
	// The pointer goes down on the button of that item, is dragged to the screen point (x, y) and let go there.
	public static void Press(string itemID, float x = 0f, float y = 0f)
	{
		ItemInMatchUI button = Array.Find(UnityEngine.Object.FindObjectsOfType<ItemInMatchUI>(), item => (string)item.itemID == itemID);
		PointerEventData pointer = new PointerEventData(EventSystem.current);
		pointer.position = new Vector2(x, y);
		button.OnPointerDown(pointer);
		button.OnPointerDrag(pointer);
		button.OnPointerUp(pointer);
	}
}

/*
 * Shows one player waiting in a room, with the name in the given colour and the icon of the
 * character's skin.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListPlayerInRoomItem : MonoBehaviour {
	public Text txtPlayerName;
	public Image characterIcon;

	public void Set(CharacterDataController.CharacterData characterData, Color nameColor) {
		txtPlayerName.text = characterData.Name;
		txtPlayerName.color = nameColor;

		characterIcon.sprite = Resources.Load<Sprite>(characterData.CharacterSkinID + "_Icon");
	}
}

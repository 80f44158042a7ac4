using UnityEngine;
using UnityEngine.UI;

// The minimap marker of a character or zombie: an icon on the map canvas that follows its owner.
public class MapMarker : MonoBehaviour
{
    public string spriteName = "player_marker";

    public Image markerImage { get; private set; }
    public bool isHidden { get; private set; }

    private Color markerColor = Color.white;

    public Color color
    {
        get { return markerColor; }
        set
        {
            markerColor = value;
            if (markerImage != null)
            {
                markerImage.color = value;
            }
        }
    }

    void Awake()
    {
        GameObject markerGO = new GameObject(gameObject.name + "_Marker");
        markerImage = markerGO.AddComponent<Image>();
        markerImage.sprite = Resources.Load<Sprite>(spriteName);
        markerImage.color = markerColor;
        // Until a map takes it, the icon stays with its owner.
        markerGO.transform.SetParent(transform, false);
        markerGO.SetActive(false);

        MapCanvasController map = FindObjectOfType<MapCanvasController>();
        if (map != null)
        {
            map.AddMarker(this);
        }
    }

    void OnDestroy()
    {
        if (markerImage != null)
        {
            Destroy(markerImage.gameObject);
        }
    }

    public void hide()
    {
        isHidden = true;
        if (markerImage != null)
        {
            markerImage.gameObject.SetActive(false);
        }
    }
}

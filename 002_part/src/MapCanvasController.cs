using System.Collections.Generic;
using UnityEngine;

// The minimap: shows each marker's icon where its owner stands, seen from above around the local player.
public class MapCanvasController : MonoBehaviour
{
    [HideInInspector] public Transform playerTransform;
    /// <summary>
    /// Map units per world unit. With a scale of 2, a marker 30 units away sits 60 from the centre.
    /// </summary>
    public float worldToMapScale = 2f;
    public float mapRadius = 100f;

    private List<MapMarker> markers = new List<MapMarker>();

    void Start()
    {
        // Only markers that exist at Start are found; later ones must call AddMarker.
        foreach (MapMarker marker in FindObjectsOfType<MapMarker>())
        {
            AddMarker(marker);
        }
    }

    public void AddMarker(MapMarker marker)
    {
        if (marker == null || marker.markerImage == null || markers.Contains(marker))
        {
            return;
        }
        markers.Add(marker);
        // worldPositionStays is false, so the icon keeps its local layout values under this
        // canvas.
        marker.markerImage.transform.SetParent(transform, false);
        marker.markerImage.color = marker.color;
    }

    void LateUpdate()
    {
        // Drops markers or icons that Unity has destroyed.
        markers.RemoveAll(marker => marker == null || marker.markerImage == null);

        // With no player set, the map is centred on the world origin.
        Vector3 center = playerTransform != null ? playerTransform.position : Vector3.zero;
        foreach (MapMarker marker in markers)
        {
            GameObject icon = marker.markerImage.gameObject;
            bool isShown = marker.isActiveAndEnabled && !marker.isHidden;
            if (icon.activeSelf != isShown)
            {
                icon.SetActive(isShown);
            }
            if (!isShown)
            {
                continue;
            }

            Vector3 offset = marker.transform.position - center;
            // Seen from above, world x and z become map x and y, and height is ignored.
            Vector2 mapPosition = new Vector2(offset.x, offset.z) * worldToMapScale;
            float distance = Vector2.Distance(mapPosition, Vector2.zero);
            if (distance > mapRadius)
            {
                // Pulled in to the rim along the same direction. 150 with a radius of 100 is
                // scaled by 2/3, to 100.
                mapPosition = mapPosition * (mapRadius / distance);
            }
            icon.GetComponent<RectTransform>().anchoredPosition = mapPosition;
        }
    }
}

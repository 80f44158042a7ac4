using UnityEngine;

namespace ExtensionPlugins
{
    // Places UI over the world: a world position as an anchored position on a canvas.
    public static class CanvasExtensions
    {
        // The point of the canvas (centre at 0, 0) over the world position as the camera sees it; the
        // camera that follows the player (else Camera.main) when none is given.
        public static Vector2 WorldToCanvas(this Canvas canvas, Vector3 worldPosition, Camera camera = null)
        {
            if (camera == null)
            {
                CameraPlayerController cameraPlayer = Object.FindObjectOfType<CameraPlayerController>();
                camera = cameraPlayer != null ? cameraPlayer.camera : Camera.main;
            }
            if (canvas == null || camera == null)
            {
                return Vector2.zero;
            }

            Vector3 viewportPosition = camera.WorldToViewportPoint(worldPosition);
            Vector2 canvasSize = canvas.GetComponent<RectTransform>().sizeDelta;

            return new Vector2(viewportPosition.x * canvasSize.x - canvasSize.x * 0.5f,
                viewportPosition.y * canvasSize.y - canvasSize.y * 0.5f);
        }
    }
}

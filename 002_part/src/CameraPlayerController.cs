using UnityEngine;

// The match camera rig: keeps the local character in view from a fixed offset, looking down at it.
public class CameraPlayerController : Singleton<CameraPlayerController>
{
    public Camera camera;
    [HideInInspector] public GameObject character;
    public Vector3 offset = new Vector3(0f, 18f, -12f);
    public float followSpeed = 8f;

    private GameObject followedCharacter;

    void Awake()
    {
        // The rig's own camera (on it or a child) is the one that moves with it; a bare rig becomes the camera.
        Camera ownCamera = GetComponentInChildren<Camera>(true);
        if (ownCamera != null)
        {
            camera = ownCamera;
        }
        else if (camera == null)
        {
            camera = gameObject.AddComponent<Camera>();
        }
    }

    void LateUpdate()
    {
        if (character == null)
        {
            followedCharacter = null;
            return;
        }

        Vector3 targetPosition = character.transform.position + offset;
        if (followedCharacter != character)
        {
            // A new character is taken at once, not slid to.
            followedCharacter = character;
            transform.position = targetPosition;
        }
        else
        {
            transform.position = Vector3.Lerp(transform.position, targetPosition, followSpeed * Time.deltaTime);
        }

        if (offset != Vector3.zero)
        {
            transform.rotation = Quaternion.LookRotation(-offset);
        }
    }
}

using UnityEngine;

public class CameraBillboard : MonoBehaviour
{
    public Vector3 offset = new Vector3(0f, 180f, 0f); // Offset angles for rotation

    private Camera cam;

    private void Start()
    {
        // Cache the main camera reference
        cam = Camera.main;
    }

    private void Update()
    {
        // Rotate the transform to face the camera
        transform.LookAt(cam.transform.position, cam.transform.up);

        // Add the rotation offset
        transform.rotation *= Quaternion.Euler(offset);
    }
}

using UnityEngine;

public class RotateGallery : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        // Turns one degree per frame, so the speed depends on frame rate.
        transform.Rotate(Vector3.up, Space.Self);
    }
}

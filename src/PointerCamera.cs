using UnityEngine;

public class PointerCamera : MonoBehaviour
{
    private Transform mainCamera;
    // Start is called before the first frame update
    void Start()
    {
        // Requires a root object named exactly "Main Camera".
        mainCamera = transform.Find("/Main Camera");
    }

    // Update is called once per frame
    void Update()
    {
        // Copies the camera pose every frame.
        transform.position = mainCamera.position;
        transform.rotation = mainCamera.rotation;
    }
}

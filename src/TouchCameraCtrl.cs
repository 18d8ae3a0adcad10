/*
 * Orbits the camera around target. A one-finger drag changes yaw and clamped pitch, a two-finger
 * pinch changes the desired distance, and a right mouse drag pans through targetOffset. Each
 * frame, LateUpdate eases the actual rotation and distance toward these desired values. It then
 * places the camera behind target along that rotation, shifted by minus the offset. Init seeds
 * this state from the current transform on Start and on each OnEnable, and ResetTaget reseeds it
 * for a new pose.
 */
using UnityEngine;

public class TouchCameraCtrl : MonoBehaviour
{
    public Transform target;
    public Vector3 targetOffset;
    public float distance = 5.0f;
    public float maxDistance = 200;
    public float minDistance = 0.6f;
    public float xSpeed = 30f;
    public float ySpeed = 30f;
    public int yMinLimit = -80;
    public int yMaxLimit = 80;
    public float zoomRate = 50f;
    public float panSpeed = 5f;
    /// <summary>
    /// Easing rate per second for both rotation and distance; at 60 frames per second, 6 closes
    /// about a tenth of the remaining gap each frame.
    /// </summary>
    public float zoomDampening = 6f;

    private float xDeg = 0.0f;
    private float yDeg = 0.0f;
    private float currentDistance;
    private float desiredDistance;
    private Quaternion currentRotation;
    private Quaternion desiredRotation;
    private Quaternion rotation;
    private Vector3 position;

    Vector3 FirstPosition;

    Vector3 SecondPosition;

    Vector3 delta;

    /// <summary>
    /// Holds targetOffset as it was when the right button went down; the drag adds to it, so pans
    /// accumulate across drags.
    /// </summary>
    Vector3 lastOffset;

    Vector3 lastOffsettemp;

    void Start()
    {
        Init();
    }

    void OnEnable()
    {
        Init();
    }
    //重置target属性
    public void ResetTaget(Transform t, Vector3 pos, Vector3 lookPos)
    {
        if (target == null)
        {
            GameObject o = new GameObject("CameraRotAndMoveObject");
            target = o.transform;
        }

        target.position = lookPos;
        transform.position = pos;
        transform.LookAt(lookPos);
        // The orbit starts again from the new pose.
        desiredDistance = currentDistance = Vector3.Distance(pos, lookPos);
        xDeg = transform.eulerAngles.y;
        // Euler x comes back in 0 to 360, so values above 180 are shifted down to fit the pitch
        // limits; for example, 330 becomes -30.
        yDeg = transform.eulerAngles.x > 180 ? transform.eulerAngles.x - 360 : transform.eulerAngles.x;
        targetOffset = Vector3.zero;
    }

    public void Init()
    {

        //If there is no target, create a temporary target at 'distance' from the cameras current viewpoint
        if (!target)
        {
            GameObject go = new GameObject("Cam Target");
            // Without a target, one is created distance units straight ahead of the camera.
            go.transform.position = transform.position + (transform.forward * distance);
            target = go.transform;
        }

        distance = Vector3.Distance(transform.position, target.position);
        currentDistance = distance;
        desiredDistance = distance;

        //be sure to grab the current rotations as starting points.
        position = transform.position;
        rotation = transform.rotation;
        currentRotation = transform.rotation;
        desiredRotation = transform.rotation;

        xDeg = transform.eulerAngles.y + Vector3.Angle(Vector3.right, transform.right);
        yDeg = transform.eulerAngles.x + Vector3.Angle(Vector3.up, transform.up);
    }
    void LateUpdate()
    {
        //Zoom by two touch
        if (Input.touchCount == 2)
        {
            Touch newTouch1 = Input.GetTouch(0);
            Touch newTouch2 = Input.GetTouch(1);

            //Measure the last distance between fingers
            Vector2 oldTouchPos1 = newTouch1.position - newTouch1.deltaPosition;
            Vector2 oldTouchPos2 = newTouch2.position - newTouch2.deltaPosition;
            float lastPointerDistance = (oldTouchPos1 - oldTouchPos2).magnitude;

            //Measure the current distance between the fingers
            float currentPointerDistance = (newTouch1.position - newTouch2.position).magnitude;
            float distanceChange = lastPointerDistance - currentPointerDistance;

            // Fingers moving together make distanceChange positive and zoom out, and the step
            // scales with the current distance: 100 pixels closer at deltaTime 0.02, zoomRate 50
            // and distance 10 adds 2.5.
            desiredDistance += distanceChange * Time.deltaTime * zoomRate * 0.0025f * Mathf.Abs(desiredDistance);
        }

        //Rotation by single touch
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {

                Vector2 rotationLenth = Input.GetTouch(0).deltaPosition;
                //Orbit around the target
                xDeg += rotationLenth.x * xSpeed * 0.002f;
                yDeg -= rotationLenth.y * ySpeed * 0.002f;

                //Clamp the vertical axis for the orbit
                yDeg = ClampAngle(yDeg, yMinLimit, yMaxLimit);

            }
        }

        //Set camera rotation
        desiredRotation = Quaternion.Euler(yDeg, xDeg, 0);
        // Reading the live rotation each frame makes the Lerp an exponential ease toward
        // desiredRotation.
        currentRotation = transform.rotation;
        rotation = Quaternion.Lerp(currentRotation, desiredRotation, Time.deltaTime * zoomDampening);
        transform.rotation = rotation;
        if (Input.GetMouseButtonDown(1))
        {
            FirstPosition = Input.mousePosition;
            lastOffset = targetOffset;
        }
        if (Input.GetMouseButton(1))
        {
            SecondPosition = Input.mousePosition;
            delta = SecondPosition - FirstPosition;
            // Dragging 100 pixels right gives 0.3 units along the camera's right axis; since the
            // offset is subtracted from the position, the camera moves the other way.
            targetOffset = lastOffset + transform.right * delta.x * 0.003f + transform.up * delta.y * 0.003f;
        }

        //Calculate the desired distance
        desiredDistance = Mathf.Clamp(desiredDistance, minDistance, maxDistance);
        currentDistance = Mathf.Lerp(currentDistance, desiredDistance, Time.deltaTime * zoomDampening);

        //Calculate position based on the new currentDistance 
        position = target.position - (rotation * Vector3.forward * currentDistance);
        position -= targetOffset;

        transform.position = position;
    }


    /// <summary>
    /// Wraps at most once by 360 and then clamps, so 95 with limits -80 and 80 returns 80.
    /// </summary>
    private static float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360)
            angle += 360;
        if (angle > 360)
            angle -= 360;
        return Mathf.Clamp(angle, min, max);
    }

}

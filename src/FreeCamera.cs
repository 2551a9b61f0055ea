using UnityEngine;

public class FreeCamera : MonoBehaviour {

    public Transform lookAt;

    private float distance = 15.0f;
    private float currentX = 0.0f;
    private float currentY = 0.0f;
    private float sensitivityX = 3.0f;
    private float yOffset = 15;

    private float inputDirectionX;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
    void Update () {

        foreach (Touch touch in Input.touches) {

            if (touch.phase == TouchPhase.Began) {
                
            } else if (touch.phase == TouchPhase.Moved) {
                // Swipe is inverted, so dragging right turns the camera left.
                float tempSenseX = touch.deltaPosition.x * -1;
                // Only the sign of the swipe is kept; speed is fixed by sensitivityX, and a zero
                // delta keeps the previous direction.
                if (tempSenseX < 0) {
                    inputDirectionX = -1;
                }
                if (tempSenseX > 0) {
                    inputDirectionX = 1;
                }
            } else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
                // Direction holds between frames until a touch ends or is canceled, so the camera
                // keeps turning while a finger rests still.
                inputDirectionX = 0;
            }
        }

        // Frame-based, not time-based: at 60 fps this turns 180 degrees per second.
        currentX += inputDirectionX * sensitivityX;
    }

    void LateUpdate()
    {
        // Offset is 15 up and 15 back from the target before yaw is applied, about 45 degrees
        // above it.
        Vector3 direction = new Vector3(0, yOffset, -distance);
        Quaternion rotation = Quaternion.Euler(currentY, currentX, 0);
        transform.position = lookAt.position + rotation * direction;

        transform.LookAt(lookAt);

        // pitched down slightly
        transform.rotation *= Quaternion.Euler(-20, 0, 0);
    }
}

/*
 * Moves the map camera. One finger pans it within the X and Z bounds, and two fingers pinch-zoom
 * by changing the field of view. When main.camDebug is on, WASD and the scroll wheel also move it.
 * Touch input only counts while no UI button is pressed and no cube build mode is active.
 */
using UnityEngine;
 
public class CameraHandler : MonoBehaviour {
 
    private MainHandler main;
 
    public float PanSpeed = 15f;
    public float ZoomSpeed = 0.1f;
    public bool Debug = true;
 
    /// <summary>
    /// Pan limits start at 0 to 1 on both axes until SetBoundsX and SetBoundsZ supply map-sized
    /// ranges; every pan is clamped to them.
    /// </summary>
    private float[] BoundsX = new float[]{0f, 1f};
    private float[] BoundsZ = new float[]{0f, 1f};
    private float[] ZoomBounds = new float[] {14f, 54f};
 
    private Camera cam;
 
    private Vector3 lastPanPos;
    private int panFingerId;
 
    private bool wasZoomingLastFrame;
    private Vector2[] lastZoomPos;
 
    private void Awake() {
        main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
        cam = GetComponent<Camera>();
        cam.transform.position = new Vector3(0f, 20f, 0f);
    }
    private void Update() {
        TouchHandler();

        if(main.camDebug) {
            Vector3 pos = transform.position;

            if(Input.GetKey("w")) {
                pos.z += PanSpeed * Time.unscaledDeltaTime;
            }

            if(Input.GetKey("s")) {
                pos.z -= PanSpeed * Time.unscaledDeltaTime;
            }

            if(Input.GetKey("d")) {
                pos.x += PanSpeed * Time.unscaledDeltaTime;
            }

            if(Input.GetKey("a")) {
                pos.x -= PanSpeed * Time.unscaledDeltaTime;
            }

            float scroll = Input.GetAxis("Mouse ScrollWheel");
            // The scroll wheel changes height instead of field of view, and the result is then
            // clamped to between 10 and 25 units.
            pos.y -= scroll * PanSpeed * 100f * Time.unscaledDeltaTime;

            pos.x = Mathf.Clamp(pos.x, BoundsX[0], BoundsX[1]);
            pos.y = Mathf.Clamp(pos.y, 10f, 25f);
            pos.z = Mathf.Clamp(pos.z, BoundsZ[0], BoundsZ[1]);
             
            transform.position = pos;
        }
    }
 
    private void TouchHandler() {
        if(Input.touchCount == 1 && main.uiHandler.uiStatus == MainHandler.UIStatus.None && main.cubeBuildMode == MainHandler.CubeBuildMode.None) {
            // Clearing this means a later two-finger touch starts a new pinch instead of comparing
            // against stale positions.
            wasZoomingLastFrame = false;
            Touch touch = Input.GetTouch(0);
            if(touch.phase == TouchPhase.Began) {
                lastPanPos = touch.position;
                panFingerId = touch.fingerId;
            } else if(touch.fingerId == panFingerId && touch.phase == TouchPhase.Moved) {
                PanCam(touch.position);
            }
        } else if(Input.touchCount == 2 && main.uiHandler.uiStatus == MainHandler.UIStatus.None && main.cubeBuildMode == MainHandler.CubeBuildMode.None) {
            Vector2[] newPositions = new Vector2[] {Input.GetTouch(0).position, Input.GetTouch(1).position};
            // The first frame of a pinch only records both finger positions, so the zoom begins
            // from the real spacing and does not jump.
            if(!wasZoomingLastFrame) {
                lastZoomPos = newPositions;
                wasZoomingLastFrame = true;
            } else {
                float newDistance = Vector2.Distance(newPositions[0], newPositions[1]);
                float oldDistance = Vector2.Distance(lastZoomPos[0], lastZoomPos[1]);
                float offset = newDistance - oldDistance;
                ZoomCam(offset, ZoomSpeed);
                lastZoomPos = newPositions;
            }
        } else {
            wasZoomingLastFrame = false;
        }
        
    }
 
    private void PanCam(Vector3 newPanPos) {
        // The screen offset is old minus new, turned into viewport units; a finger dragged left by
        // 10% of the width gives 0.1, which moves the camera 1.5 units along +X at PanSpeed 15.
        Vector3 offset = cam.ScreenToViewportPoint(lastPanPos - newPanPos);
        Vector3 move = new Vector3(offset.x * PanSpeed, 0, offset.y * PanSpeed);

        transform.Translate(move, Space.World);
        
        Vector3 pos = transform.position;
        pos.x = Mathf.Clamp(transform.position.x, BoundsX[0], BoundsX[1]);
        pos.z = Mathf.Clamp(transform.position.z, BoundsZ[0], BoundsZ[1]);
        transform.position = pos;
        lastPanPos = newPanPos;
    }
 
    private void ZoomCam(float offset, float speed) {
        if(offset == 0) {
            return;
        }

        // Spreading the fingers 100 pixels apart lowers the field of view by 10 at ZoomSpeed 0.1,
        // which zooms in; the result stays within 14 to 54 degrees.
        cam.fieldOfView = Mathf.Clamp(cam.fieldOfView - (offset * speed), ZoomBounds[0], ZoomBounds[1]);
    }
 
    public void SetBoundsX(float num1, float num2) {
        BoundsX = new float[] {num1, num2};
    }
 
    public void SetBoundsZ(float num1, float num2) {
        BoundsZ = new float[] {num1, num2};
    }
}

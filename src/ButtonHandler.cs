/*
 * While the pointer is held on this element, it marks the UI as busy with a button press, which
 * CameraHandler reads to suspend touch panning and zooming.
 */
using UnityEngine;
using UnityEngine.EventSystems;
 
public class ButtonHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    private MainHandler main;
 
    private void Awake() {
        main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
    }
 
    public void OnPointerDown(PointerEventData eventData) {
        main.uiHandler.uiStatus = MainHandler.UIStatus.Button;
    }
 
    public void OnPointerUp(PointerEventData eventData) {
        main.uiHandler.uiStatus = MainHandler.UIStatus.None;
    }
}

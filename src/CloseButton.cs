/*
 * Closes the settings panel through the MainHandler's settings handler and plays a confirm sound,
 * but only when this element's Button is interactable at the moment of the press.
 */
using UnityEngine;
using UnityEngine.EventSystems;
 
public class CloseButton : MonoBehaviour, IPointerDownHandler {
    private MainHandler main;
 
    private void Awake() {
        main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
    }
 
    public void OnPointerDown(PointerEventData data) {
        if(GetComponent<UnityEngine.UI.Button>().interactable) {
            main.setHandler.CloseSettings();
            main.PlaySound("confirm");
        }
    }
}

/*
 * Commits the pending tower upgrade. The button is enabled only after the UpgradeHandler has
 * started an upgrade and only while the player's money covers the current cost; a press calls
 * ConfirmAttributes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
 
public class ConfirmButton : MonoBehaviour, IPointerDownHandler {
    private MainHandler main;
    private UpgradeHandler upHandler;
 
    private void Awake() {
        upHandler = GetComponentInParent<UpgradeHandler>();
        main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
    }
 
    private void Update() {
        if(upHandler.start) {
            GetComponent<UnityEngine.UI.Button>().interactable = true;
        } else if(!upHandler.start) {
            GetComponent<UnityEngine.UI.Button>().interactable = false;
            return;
        }

        // Runs only after the early return for an unstarted upgrade, so the money check can only
        // disable the button again; money equal to the cost is enough.
        if(main.money < upHandler.cost) {
            GetComponent<UnityEngine.UI.Button>().interactable = false;
        } else {
            GetComponent<UnityEngine.UI.Button>().interactable = true;
        }
    }
 
    public void OnPointerDown(PointerEventData data) {
        if(GetComponent<UnityEngine.UI.Button>().interactable) {
            upHandler.ConfirmAttributes();
            main.PlaySound("confirm");
        } else {
            main.PlaySound("cantselect");
        }
    }
 
}

/*
 * Lets the player queue upgrade points into one tower attribute from a UI button. It adds one
 * point on press, then one point every frame while the button is held longer than 0.3 seconds.
 * Awake takes the tower from the map's current selection and finds the AttributeHandler and
 * UpgradeHandler on its own parents. Increment raises the UpgradeHandler's skillPointIncrement and
 * asks the attribute row to add its step.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
 
public class AddButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    private MainHandler main;
    private TowerHandler towerHandler;
    private AttributeHandler attributeHandler;
    private UpgradeHandler upHandler;
    private bool isDown = false;
    private float downTime;
 
    private void Awake() {
        main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
        towerHandler = main.mapHandler.selectedTower.GetComponentInParent<TowerHandler>();
        attributeHandler = GetComponentInParent<AttributeHandler>();
        upHandler = GetComponentInParent<UpgradeHandler>();
    }
 
    private void Update() {
        // Greys the button out once the points left after the queued increments would reach zero
        // or less; for example, 3 skill points with 3 queued gives 0 and disables it.
        if(towerHandler.skillPoints - upHandler.skillPointIncrement <= 0) {
            GetComponent<Button>().interactable = false;
        } else {
            GetComponent<Button>().interactable = true;
        }
 
        if(isDown) {
            if(GetComponent<Button>().interactable) {
                if(Time.realtimeSinceStartup - downTime > 0.3f) {
                    Increment();
                }
            }
        }
 
    }
 
    public void OnPointerDown(PointerEventData data) {
        isDown = true;
        downTime = Time.realtimeSinceStartup;
        Increment();
    }

    public void OnPointerUp(PointerEventData data) {
        isDown = false;
    }
 
    private void Increment() {
        if(GetComponent<Button>().interactable) {
            if(towerHandler.skillPoints > 0) {
                upHandler.start = true;
                upHandler.skillPointIncrement++;
                attributeHandler.AddAttribute();
                main.PlaySound("confirm");
            }
        } else {
            main.PlaySound("cantselect");
        }
    }
 
}

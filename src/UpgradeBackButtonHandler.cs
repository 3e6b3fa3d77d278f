/*
 * Back button of the upgrade menu. It is disabled whenever the parent UpgradeHandler's cost is
 * above 0. A press while enabled closes that menu, resets the map's open rect, clears the selected
 * tower and plays the back sound.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UpgradeBackButtonHandler : MonoBehaviour, IPointerDownHandler
{
    MainHandler main;
    UpgradeHandler upgradeHandler;

    void Awake()
    {
        main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
        upgradeHandler = GetComponentInParent<UpgradeHandler>();
    }

    // Update is called once per frame
    void Update()
    {
        // Checked every frame, so the button becomes usable again as soon as cost drops to 0.
        if (upgradeHandler.cost > 0)
            gameObject.GetComponent<Button>().interactable = false;
        else
            gameObject.GetComponent<Button>().interactable = true;
    }

    public void OnPointerDown(PointerEventData data)
    {
        if (gameObject.GetComponent<Button>().interactable)
        {
            upgradeHandler.CloseMenu();
            main.mapHandler.OpenRectHandler(null, 0);
            main.mapHandler.selectedTower = null;
            main.PlaySound("back");
        }
    }
}

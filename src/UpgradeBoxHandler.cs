/*
 * Upgrade menu box that reacts to a press only while its Button is interactable and setting equals
 * 2; it then opens rect mode 3 for the map's selected tower and plays the confirm sound. A press
 * with any other setting does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UpgradeBoxHandler : MonoBehaviour, IPointerDownHandler
{
    public int setting;
    MainHandler main;

    void Awake()
    {
        main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
    }

    public void OnPointerDown(PointerEventData data)
    {
        if (gameObject.GetComponent<Button>().interactable == true)
        {
            if (setting == 2)
            {
                main.mapHandler.OpenRectHandler(main.mapHandler.selectedTower, 3);
                main.PlaySound("confirm");
            }
        }
    }
}

/*
 * Upgrade button that shows the core's upgrade price every frame. When pressed while interactable,
 * it charges the price through MoneyCalculator, then levels the core on success or plays a refusal
 * sound.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CoreUpgradeBoxHandler : MonoBehaviour, IPointerDownHandler
{
    MainHandler main;

	void Awake()
	{
		main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
	}

	void Update()
	{
        GetComponentInChildren<Text>().text = "Upgrade\n$" + main.coreHandler.CalculateUpgradeCost();
	}

    public void OnPointerDown(PointerEventData data)
	{
        Button button = GetComponent<Button>();
        if (button.interactable)
        {
            // The cost is read here before LevelUp raises lvl, so the charge is the price shown on
            // the label.
            if (main.uiHandler.MoneyCalculator(main.coreHandler.CalculateUpgradeCost()))
            {
                main.coreHandler.LevelUp();
                main.PlaySound("confirm");
            }
            else
            {
                main.PlaySound("cantselect");
            }
        }
        else
        {
            main.PlaySound("cantselect");
        }
	}
}

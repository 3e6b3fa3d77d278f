/*
 * Button that enters cube build mode. An interactable press sets main.mode to CubeBuild, clears
 * the pending cost, calls CubeBuildButtonHandler and plays a confirm sound. A disabled press does
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CubeBoxHandler : MonoBehaviour, IPointerDownHandler
{
    MainHandler main;

	void Awake()
	{
		main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
	}

    public void OnPointerDown(PointerEventData data)
	{
        Button button = GetComponent<Button>();
        if (button.interactable)
        {
            main.mode = MainHandler.Mode.CubeBuild;
            main.uiHandler.cubeBuildCost = 0;
            main.uiHandler.CubeBuildButtonHandler();
            main.PlaySound("confirm");
        }
	}
}

/*
 * One option in the cube build menu. It shows its Selected child whenever selected is true, and an
 * interactable press passes its selectionIndex to CubeBuildExecute.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CubeBuildButtonHandler : MonoBehaviour, IPointerDownHandler
{
	MainHandler main;
    public int selectionIndex;
    public bool selected;

	void Awake()
	{
		main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
	}

	void Update()
	{
		transform.Find("Selected").gameObject.SetActive(selected);
	}

	public void OnPointerDown(PointerEventData data)
	{
		Button button = GetComponent<Button>();
		if (button.interactable)
		{
			main.uiHandler.CubeBuildExecute(selectionIndex);
			main.PlaySound("confirm");
		}
		else
		{
			main.PlaySound("cantselect");
		}
	}
}

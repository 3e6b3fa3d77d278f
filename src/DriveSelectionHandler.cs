/*
 * UI element for buying a hard drive by dragging it onto the map. It shows the current drive cost
 * every frame. While dragging, it moves a spawned preview with the mouse and tracks the truncated
 * cell. On release it places a real drive only if the cell's mapArray value is 1, main.build is
 * true and MoneyCalculator accepts the cost. Either way it destroys the preview and resets
 * uiStatus.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DriveSelectionHandler : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    MainHandler main;

    GameObject hardDrive;
    int x;
    int y;

	void Awake()
	{
		main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
	}

	void Update()
	{
        GetComponentInChildren<Text>().text = "Hard Drive Cost: $" + main.uiHandler.CalculateDriveCost();
	}

    public void OnBeginDrag(PointerEventData eventData)
    {
        main.uiHandler.uiStatus = MainHandler.UIStatus.Dragging;
        hardDrive = Instantiate(main.GetPrefab(MainHandler.Drive.Hard), new Vector3(main.mousePos.x, 1.63f, main.mousePos.z), Quaternion.identity);
    }

    public void OnDrag(PointerEventData eventData)
    {
        hardDrive.transform.position = new Vector3(main.mousePos.x, 1.63f, main.mousePos.z);
        main.uiHandler.uiStatus = MainHandler.UIStatus.Dragging;

        x = (int)main.mousePos.x;
        y = (int)main.mousePos.z;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // The checks short-circuit left to right, so MoneyCalculator is only called for a cell
        // that holds 1 while building is allowed.
        if (main.mapHandler.mapArray[x, y] == 1 && main.build && main.uiHandler.MoneyCalculator(main.uiHandler.CalculateDriveCost()))
        {
            main.mapHandler.InstantiateHardDrive(main.GetPrefab(MainHandler.Drive.Hard), x, y);
            // The cell is marked 3 after placement, so it fails the free-cell test for later
            // drops.
            main.mapHandler.mapArray[x, y] = 3;
        }
        Destroy(hardDrive);
        hardDrive = null;
        main.uiHandler.uiStatus = MainHandler.UIStatus.None;
    }
}

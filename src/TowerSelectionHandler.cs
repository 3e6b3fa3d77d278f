/*
 * Lets the player drag a tower from a UI slot onto the map in Game mode. Beginning a drag spawns a
 * preview of the towerType prefab at main.mousePos. Each drag step moves the preview and records
 * the grid cell beneath it in x and y. Ending the drag may place a real tower on that cell, and
 * the preview is then destroyed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TowerSelectionHandler : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    MainHandler main;
    public MainHandler.Tower towerType;

    GameObject tower;
    int x, y;

    void Awake()
    {
        main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (main.mode == MainHandler.Mode.Game)
        {
            tower = Instantiate(main.GetPrefab(towerType, 0), new Vector3(main.mousePos.x, 1.5f, main.mousePos.z), Quaternion.identity);
            main.uiHandler.uiStatus = MainHandler.UIStatus.Dragging;
        }
        main.mapHandler.OpenRectHandler(null, -1);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (main.mode == MainHandler.Mode.Game)
        {
            tower.transform.position = new Vector3(main.mousePos.x, 1.5f, main.mousePos.z);

            main.uiHandler.uiStatus = MainHandler.UIStatus.Dragging;

            // Grid indices come from truncating world x and z, so a pointer at (4.8, 2.1) maps to
            // cell [4, 2]; the preview shows its range only over cells holding 1.
            x = (int)main.mousePos.x;
            y = (int)main.mousePos.z;

            if (main.mapHandler.mapArray[x, y] == 1)
            {
                tower.GetComponent<TowerHandler>().showRange = true;
            }
            else
            {
                tower.GetComponent<TowerHandler>().showRange = false;
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (main.mode == MainHandler.Mode.Game)
        {
            // The checks short-circuit left to right, so MoneyCalculator, which deducts the cost,
            // runs only after the cell holds 1, building is allowed and capacity remains.
            if (main.mapHandler.mapArray[x, y] == 1 && main.build && main.usedCapacity < main.maxCapacity && main.maxCapacity > 0 && main.uiHandler.MoneyCalculator(main.GetPrefab(towerType, 0).GetComponent<TowerHandler>().cost))
            {
                main.mapHandler.InstantiateTower(main.GetPrefab(towerType, 0), x, y, 1.5f);
                // Marking the cell 2 stops it passing the value-1 check on later drags.
                main.mapHandler.mapArray[x, y] = 2;
            }
            main.uiHandler.uiStatus = MainHandler.UIStatus.None;
            main.mapHandler.OpenRectHandler(null, 0);
            Destroy(tower);
            tower = null;
        }
    }
}

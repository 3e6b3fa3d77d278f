using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Drag-and-drop source for placing a shield generator; only acts while fewer than two generators
/// exist on the map.
/// </summary>
public class ShieldGenSelectionHandler : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    private MainHandler main;
    private bool active = true;
    private GameObject shieldGen;
    private int x, y;

    private void Awake()
    {
        main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
    }

    private void Update()
    {
        GetComponentInChildren<Text>().text = "Shield Gen Cost: $" + main.uiHandler.CalculateShieldGenCost();

        // Re-evaluated every frame, so the button re-enables as soon as the generator count drops
        // below two.
        if (main.mapHandler.shieldGenCount >= 2)
        {
            GetComponent<Button>().interactable = false;
            active = false;
        }
        else
        {
            GetComponent<Button>().interactable = true;
            active = true;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (active)
        {
            main.uiHandler.uiStatus = MainHandler.UIStatus.Dragging;
            // The ghost generator follows the mouse at a fixed height of 0.6, nudged 0.04 left on
            // x.
            shieldGen = Instantiate(main.shieldGenPrefab, new Vector3(main.mousePos.x - 0.04f, 0.6f, main.mousePos.z), Quaternion.identity);
            main.mapHandler.HighlightShieldGen((int)main.mousePos.x, (int)main.mousePos.z);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (active)
        {
            shieldGen.transform.position = new Vector3(main.mousePos.x - 0.04f, 0.6f, main.mousePos.z);
            main.mapHandler.HighlightShieldGen((int)main.mousePos.x, (int)main.mousePos.z);
            main.uiHandler.uiStatus = MainHandler.UIStatus.Dragging;

            // Assigning to "x,y" the x,z values of main.mousePos
            // The Y axis will correspond to the Z axis, which is the bottom/top of the map in game
            // this was done because it's easier to work with 2 variables rather than a Vector 3
            x = (int)main.mousePos.x;
            y = (int)main.mousePos.z;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (active)
        {
            // Only a free tile (value 0) during build time can take a generator; any other drop
            // just clears the highlight.
            if (main.mapHandler.mapArray[x, y] == 0 && main.build)
            {
                // Checks if the player has the cash for the shield generator as well as making sure there is a valid path once the generator is placed
                if (main.mapHandler.CheckShieldGen(x, y) && main.uiHandler.MoneyCalculator(main.uiHandler.CalculateShieldGenCost()))
                {
                    main.mapHandler.InstantiateShieldGen(main.shieldGenPrefab, x, y);
                }
            }
            else
            {
                main.mapHandler.ResetGroundCube();
            }

            // The drag ghost is always destroyed whatever the outcome, and the UI status returns
            // to None so other input works again.
            Destroy(shieldGen);
            shieldGen = null;
            main.uiHandler.uiStatus = MainHandler.UIStatus.None;
            main.mapHandler.ResetGroundCube();
        }
    }
}

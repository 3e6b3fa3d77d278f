/*
 * Switches the selection between the player cube and the tower that share a grid cell. The
 * inspector value setting picks the direction. With 1, the tower is looked up at the selected
 * cube's cell. With 2, the cube is looked up at the selected tower's cell. Each direction makes
 * the found object the only selection, reopens the rect handler on it with that same number, and
 * plays a confirm sound.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SwitchBoxHandler : MonoBehaviour, IPointerDownHandler
{
    private MainHandler main;
    public int setting;

    void Awake()
    {
        main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
    }

    private void Update()
    {
        if (setting == 1)
        {
            // For setting 1, the box hides itself while the selected cube's map cell holds 1. It
            // shows itself otherwise, including when no cube is selected.
            if (main.mapHandler.selectedCube != null && main.mapHandler.mapArray[main.mapHandler.selectedCube.GetComponent<PlayerCubeController>().GetX(), main.mapHandler.selectedCube.GetComponent<PlayerCubeController>().GetY()] == 1)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }
    }

    public void OnPointerDown(PointerEventData data)
    {
        if (GetComponent<Button>().interactable)
        {
            if (setting == 1)
            {
                GameObject tower = main.mapHandler.GetTower(main.mapHandler.selectedCube.GetComponent<PlayerCubeController>().GetX(), main.mapHandler.selectedCube.GetComponent<PlayerCubeController>().GetY());
                main.mapHandler.selectedTower = tower;
                // Clearing the other two selections leaves exactly one of cube, tower or drive
                // selected after the switch.
                main.mapHandler.selectedCube = null;
                main.mapHandler.selectedDrive = null;
                main.mapHandler.OpenRectHandler(tower, 1);
            }
            else if (setting == 2)
            {
                GameObject playerCube = main.mapHandler.GetPlayerCube(main.mapHandler.selectedTower.GetComponent<TowerHandler>().GetX(), main.mapHandler.selectedTower.GetComponent<TowerHandler>().GetY());
                main.mapHandler.selectedCube = playerCube;
                main.mapHandler.selectedDrive = null;
                main.mapHandler.selectedTower = null;
                main.mapHandler.OpenRectHandler(playerCube, 2);
            }

            main.PlaySound("confirm");
        }
    }
}

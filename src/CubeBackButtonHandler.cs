/*
 * Back button that turns into a confirm button while cube editing. Each frame it sets its label
 * and colour from cubeBuildMode and the pending cubeBuildCost. In Build mode it disables itself
 * when the money check fails or main.build is false. A press with no cube mode set returns the
 * game to Build mode. Otherwise it commits the pending build or sell through CubeBuildConfirm,
 * tidies the map arrays, sets cubeBuildMode back to None, zeroes the cost and plays the back
 * sound.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CubeBackButtonHandler : MonoBehaviour, IPointerDownHandler
{
    MainHandler main;
    Text buttonText;

	void Awake()
	{
		main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
        buttonText = transform.Find("Text").gameObject.GetComponent<Text>();
	}

	void Update()
	{
        // With no pending cost the button reads Back in every mode.
        if (main.cubeBuildMode == MainHandler.CubeBuildMode.None || main.uiHandler.cubeBuildCost <= 0)
        {
            buttonText.text = "Back";
            buttonText.color = Color.black;
        }
        else if (main.uiHandler.cubeBuildCost > 0)
        {
            if (main.cubeBuildMode == MainHandler.CubeBuildMode.Build)
            {
                if (!main.build)
                {
                    buttonText.text = "Can Not Build!";
                    buttonText.color = Color.red;
                }
                else
                {
                    buttonText.text = "Build $" + main.uiHandler.cubeBuildCost;
                    buttonText.color = Color.green;
                }
            }
            else if (main.cubeBuildMode == MainHandler.CubeBuildMode.Sell)
            {
                buttonText.text = "Sell $" + main.uiHandler.cubeBuildCost;
                buttonText.color = Color.green;
            }
            else if (main.cubeBuildMode == MainHandler.CubeBuildMode.Upgrade)
            {
                buttonText.text = "Upgrade $" + main.uiHandler.cubeBuildCost;
                buttonText.color = Color.green;
            }
        }

        // This runs after the label logic, so an unaffordable build turns the text red even while
        // it reads Build $cost.
        if (main.cubeBuildMode == MainHandler.CubeBuildMode.Build)
        {
            if (main.uiHandler.MoneyChecker(main.uiHandler.cubeBuildCost) && main.build)
            {
                GetComponent<Button>().interactable = true;
            }
            else
            {
                buttonText.color = Color.red;
                GetComponent<Button>().interactable = false;
            }
        }
        else
        {
            GetComponent<Button>().interactable = true;
        }
	}

    public void OnPointerDown(PointerEventData data)
	{
        Button button = GetComponent<Button>();
        if (button.interactable)
        {
            // No cube mode is chosen, so the press leaves cube editing and returns to Build mode.
            if (main.cubeBuildMode == MainHandler.CubeBuildMode.None)
            {
                main.mode = MainHandler.Mode.Build;
            }
            else if (main.cubeBuildMode == MainHandler.CubeBuildMode.Build)
            {
                // Money is subtracted directly here, not through MoneyCalculator. Affordability
                // was only checked by the interactable gate in Update.
                main.money -= main.uiHandler.cubeBuildCost;
                main.uiHandler.CubeBuildConfirm();
                // Once the build is confirmed, every usedMapArray cell holding 1 is reset to 0.
                for (int i = 0; i < main.mapHandler.mapWidth; i++)
                {
                    for (int j = 0; j < main.mapHandler.mapHeight; j++)
                    {
                        if (main.mapHandler.usedMapArray[i, j] == 1)
                        {
                            main.mapHandler.usedMapArray[i, j] = 0;
                        }
                    }
                }
                main.cubeBuildMode = MainHandler.CubeBuildMode.None;
            }
            else if (main.cubeBuildMode == MainHandler.CubeBuildMode.Sell)
            {
                // Selling adds no money here. After CubeBuildConfirm, it reactivates the player
                // cube at every cell whose mapArray value is 1 and destroys any object held in
                // sellCubeArray there, clearing that slot.
                main.uiHandler.CubeBuildConfirm();
                for (int i = 0; i < main.mapHandler.mapWidth; i++)
                {
                    for (int j = 0; j < main.mapHandler.mapHeight; j++)
                    {
                        if (main.mapHandler.mapArray[i, j] == 1)
                        {
                            main.mapHandler.playerCubeArray[i, j].SetActive(true);
                            if (main.mapHandler.sellCubeArray[i, j] != null)
                            {
                                Destroy(main.mapHandler.sellCubeArray[i, j]);
                                main.mapHandler.sellCubeArray[i, j] = null;
                            }
                        }
                    }
                }
                main.cubeBuildMode = MainHandler.CubeBuildMode.None;
            }
            else if (main.cubeBuildMode == MainHandler.CubeBuildMode.Upgrade)
            {
                main.cubeBuildMode = MainHandler.CubeBuildMode.None;
            }
            // Every accepted press ends with the pending cost at 0, so the next Update labels the
            // button Back.
            main.uiHandler.cubeBuildCost = 0;
            main.PlaySound("back");
        }
        else
        {
            main.PlaySound("cantselect");
        }
	}
}

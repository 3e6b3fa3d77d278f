/*
 * Keeps a load button enabled only while no wave is active and save slot 1 exists, re-checked
 * every frame, and on press asks the map handler to load the game.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LoadButton : MonoBehaviour, IPointerDownHandler
{
    private MainHandler main;

    private void Awake()
    {
        main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
    }

    // Update is called once per frame
    private void Update()
    {
        if (main.waveStatus == MainHandler.WaveStatus.Active)
        {
            GetComponent<Button>().interactable = false;
        }
        else
        {
            if (!SaveSystem.CheckSaveFile(1))
            {
                GetComponent<Button>().interactable = false;
            }
            else
            {
                GetComponent<Button>().interactable = true;
            }
        }
    }

    public void OnPointerDown(PointerEventData data)
    {
        // Pointer-down events arrive even when the button is not interactable, so this flag
        // decides between loading and the refusal sound.
        if (GetComponent<Button>().interactable)
        {
            main.mapHandler.LoadGame();
            main.PlaySound("confirm");
        }
        else
        {
            main.PlaySound("cantselect");
        }
    }
}

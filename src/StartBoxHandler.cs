/*
 * Starts a wave when the button is pressed while interactable. It increments the wave counter on
 * the main handler, or sets it to 1 in debug mode, then passes it to the wave handler.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class StartBoxHandler : MonoBehaviour, IPointerDownHandler
{
    private MainHandler main;

    void Awake()
    {
        main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
    }

    public void OnPointerDown(PointerEventData data)
    {
        if (GetComponent<Button>().interactable)
        {
            if (!main.debug)
            {
                main.wave++;
            }
            else
            {
                main.wave = 1;
            }

            main.waveHandler.StartWave(main.wave);
        }
    }
}

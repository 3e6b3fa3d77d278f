/*
 * Fast-forward toggle that sets main.timeScale to 1 or 2 every frame from the fastForward flag and
 * labels itself 1X or 2X. ToggleFastForward only flips the flag, so the change applies on the next
 * Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class FastForwardHandler : MonoBehaviour
{
    MainHandler main;

    public bool fastForward;

	void Awake()
	{
		main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
	}

	void Update()
	{
		if (!fastForward)
        {
            GetComponentInChildren<Text>().text = "1X";
            main.timeScale = 1;
        }
        else if (fastForward)
        {
            GetComponentInChildren<Text>().text = "2X";
            main.timeScale = 2;
        }
	}

    public void ToggleFastForward()
    {
        if (!fastForward)
        {
            fastForward = true;
        }
        else if (fastForward)
        {
            fastForward = false;
        }
    }
}

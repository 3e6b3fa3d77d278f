/*
 * Shows a "Wave N" banner, or "Wave Test" in debug mode, through an animator whose speed follows
 * the game's time scale. On its second DeleteDisplay call the banner destroys itself and has
 * WaveHandler start spawning.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class WaveDisplayHandler : MonoBehaviour
{
    private MainHandler main;
    private Animator animator;

    public bool opened;

    private void Awake()
    {
        main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
        animator = GetComponent<Animator>();
    }

    public void OpenDisplay()
    {
        if (!main.debug)
        {
            GetComponentInChildren<Text>().text = "Wave " + main.wave;
        }
        else
        {
            GetComponentInChildren<Text>().text = "Wave Test";
        }
        animator.SetFloat("speed", main.timeScale);
        animator.SetBool("show", true);
    }

    IEnumerator CloseDisplay()
    {
        // WaitForSeconds uses scaled time, so this delay also stretches or shrinks with the game's
        // time scale.
        yield return new WaitForSeconds(0.3f);

        animator.SetFloat("speed", main.timeScale);
        animator.SetBool("show", false);
    }

    public void DeleteDisplay()
    {
        if (opened)
        {
            Destroy(this.gameObject);
            // Destroy takes effect at the end of the frame, so HandleWave still runs after it.
            main.waveHandler.HandleWave();
        }
        else
        {
            opened = true;
        }
    }
}

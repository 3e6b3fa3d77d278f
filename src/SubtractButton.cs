/*
 * Lowers one tower attribute by a point per press, and repeats while the button is held. Each
 * frame, Update disables the button once the parent upgrade handler is confirmed, and otherwise
 * enables it only while the attribute handler's check passes. After a hold of more than 0.3 s, one
 * decrement fires every frame until the pointer is released.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SubtractButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private MainHandler main;
    private AttributeHandler attributeHandler;
    private UpgradeHandler upHandler;
    private bool isDown;
    private float downTime;

    private void Awake()
    {
        main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
        attributeHandler = GetComponentInParent<AttributeHandler>();
        upHandler = GetComponentInParent<UpgradeHandler>();
    }

    private void Update()
    {
        if (upHandler.confirmed)
        {
            GetComponent<Button>().interactable = false;
            return;
        }

        if (!attributeHandler.CheckAttribute())
        {
            GetComponent<Button>().interactable = false;
        }
        else
        {
            GetComponent<Button>().interactable = true;
        }

        if (isDown)
        {
            // The hold is timed with real time, which does not depend on Time.timeScale. Holding
            // for 0.5 s fires the press decrement plus one more on every frame after the 0.3 s
            // mark.
            if (GetComponent<Button>().interactable && Time.realtimeSinceStartup - downTime > 0.3f)
            {
                Decrement();
            }
        }
    }

    public void OnPointerDown(PointerEventData data)
    {
        isDown = true;
        downTime = Time.realtimeSinceStartup;
        Decrement();
    }

    public void OnPointerUp(PointerEventData data)
    {
        isDown = false;
    }

    private void Decrement()
    {
        // A press on a disabled button still gives audible feedback: a different sound plays and
        // nothing changes.
        if (GetComponent<Button>().interactable)
        {
            upHandler.skillPointIncrement--;
            attributeHandler.SubtractAttribute();
            main.PlaySound("back");
        }
        else
        {
            main.PlaySound("cantselect");
        }
    }
}

/*
 * Marks the shared uiHandler status as UI while this object is pressed or dragged, and as None
 * once released, so other code can tell pointer input belongs to this UI. It also shows or hides
 * the object on each GameObjectHandler call.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BoxHandler : MonoBehaviour, IBeginDragHandler, IEventSystemHandler, IEndDragHandler, IPointerUpHandler, IPointerDownHandler
{
    MainHandler main;

	bool opened = false;



    private void Awake()
    {
        main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
    }


    public void OnPointerDown(PointerEventData eventData)
    {
        main.uiHandler.uiStatus = MainHandler.UIStatus.UI;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        main.uiHandler.uiStatus = MainHandler.UIStatus.None;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        main.uiHandler.uiStatus = MainHandler.UIStatus.UI;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        main.uiHandler.uiStatus = MainHandler.UIStatus.None;
    }

    #region GO_HANDLE
    public void GameObjectHandler()
    {
        // The toggle follows the opened flag, not activeSelf, so the first call always activates
        // the object even if it starts active.
        if(opened)
        {
			print("close");
            opened = false;
            gameObject.SetActive(false);
        }
        else
        {
            print("opened");
			opened = true;
			gameObject.SetActive(true);
		}
    }
    #endregion
}

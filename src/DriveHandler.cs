/*
 * A placed drive that can be dragged to another map cell in Build mode once isSet is true. Mouse
 * down records the start position, dragging follows main.mousePos at a fixed height, and release
 * commits the move only to a cell whose mapArray value is 1 while main.build is true. A failed
 * drop snaps back to oldPos. uiStatus reads Dragging during the drag and None after release.
 */
using UnityEngine;

public class DriveHandler : MonoBehaviour
{
    public int hp = 100;
    MainHandler main;

    int x;
    int y;

    GameObject drive;
    int driveX;
    int driveY;
    Vector3 oldPos;

    public MainHandler.Drive driveType;

    public int id;
    public bool isSet;
    public bool isMoving;

	void Awake()
	{
		main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
	}

	public void OnMouseDown()
	{
        if (main.mode == MainHandler.Mode.Build)
        {
            if (isSet)
            {
                main.uiHandler.uiStatus = MainHandler.UIStatus.Dragging;
                isMoving = true;
                oldPos = transform.position;
                // The drag target starts at the drive's own cell, so a drop with no move leaves it there.
                driveX = x;
                driveY = y;
                main.mousePos = new Vector3(x, 0f, y);
            }
        }
	}	

    public void OnMouseDrag()
    {
        if (main.mode == MainHandler.Mode.Build)
        {
            if (isSet)
            {
                main.uiHandler.uiStatus = MainHandler.UIStatus.Dragging;
                isMoving = true;
                // 1.63 is the drive height also used by DriveSelectionHandler's preview.
                transform.position = new Vector3(main.mousePos.x, 1.63f, main.mousePos.z);
                // The int cast truncates, so a mouse at x = 4.8 gives cell 4.
                driveX = (int)main.mousePos.x;
                driveY = (int)main.mousePos.z;
            }
        }
    }

    public void OnMouseUp()
    {
        if (main.mode == MainHandler.Mode.Build)
        {
            if (isSet)
            {
                if (main.mapHandler.mapArray[driveX, driveY] == 1 && main.build)
                {
                    transform.position = new Vector3(driveX, 1.63f, driveY);

                    // The old cell is freed to 1 before the new one is marked 3, using x and y
                    // before they are overwritten.
                    main.mapHandler.mapArray[x, y] = 1;
                    main.mapHandler.mapArray[driveX, driveY] = 3;
                    x = driveX;
                    y = driveY;
                }
                else
                {
                    transform.position = oldPos;
                }
                oldPos = new Vector3(0, 0, 0);
                main.uiHandler.uiStatus = MainHandler.UIStatus.None;
                isMoving = false;
            }
        }
    }

    /// <summary>
    /// Each drive adds 5 to maxCapacity and one to numOfDrives.
    /// </summary>
    public void SetHardDrive()
    {
        main.maxCapacity += 5;
        main.numOfDrives++;
    }

    public void SetX(int num)
    {
        x = num;
    }

    public void SetY(int num)
    {
        y = num;
    }

    public int GetX()
    {
        return x;
    }

    public int GetY()
    {
        return y;
    }
}

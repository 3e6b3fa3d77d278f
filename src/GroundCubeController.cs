/*
 * A ground tile that caches its Renderer in Awake, turns its material white in Start, and stores
 * the grid cell given through SetX and SetY.
 */
using UnityEngine;

[System.Serializable]
public class GroundCubeController : MonoBehaviour
{
    public Renderer rend;
    int x;
    int y;

	void Awake()
	{
		rend = GetComponent<Renderer>();
	}

	void Start()
	{
		rend.material.color = Color.white;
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

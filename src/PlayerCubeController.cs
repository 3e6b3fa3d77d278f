using UnityEngine;

/// <summary>
/// A cube the player builds on a ground cell; towers and drives stand on it. x and y hold its grid
/// cell.
/// </summary>
[System.Serializable]
public class PlayerCubeController : MonoBehaviour
{
    private MainHandler main;
    private int x, y;

    public MainHandler.CubeType cubeType;
    public string cubeName;
    public int hp;
    public int cost;
    public bool isSet;
    public int waveBuiltOn;

    void Awake()
    {
        main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
    }

    public int CalculateSellCost()
    {
        // Full refund only within the wave it was built; later waves return 60%, truncated.
        if (waveBuiltOn == main.wave)
        {
            return cost;
        }

        return (int)(cost * 0.6f);
    }

    public void SetX(int num) { x = num; }
    public void SetY(int num) { y = num; }
    public int GetX() { return x; }
    public int GetY() { return y; }
}

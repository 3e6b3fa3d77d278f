/*
 * Holds a placed shield generator's grid cell, health and price. Once it is set and its hp reaches
 * zero, Update asks main's map handler to remove it at the stored x and y, so SetX and SetY must
 * come first.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ShieldGenHandler : MonoBehaviour
{

    private MainHandler main;
    private int x, y;
    public int id;
    public int hp;
    public int cost;
    public bool isSet;
    public int waveBuiltOn;
    public Vector3 targetPath;

    void Awake() {
        main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
    }

    void Update() {
        if(hp <= 0 && isSet) {
            main.mapHandler.RemoveShieldGen(this.gameObject,x,y,false);
        }
    }

    public int DetermineHP () {
        // Grows with the square of core level minus one: level 1 gives 50, and level 3 gives
        // 3.5*4+50=64.
        return (int) (Mathf.Pow((main.coreHandler.lvl-1),2)*3.5f+50f); //n^2
    }

    /// <summary>
    /// A generator gives a full refund in the wave it was built; later it returns 60%, truncated,
    /// so a cost of 25 sells for 15.
    /// </summary>
    public int CalculateSellCost() {
        if(waveBuiltOn == main.wave) {
            return cost;
        }

        return (int) (cost*0.6f);
    }

    public void SetX(int num) {
        x = num;
    }

    public void SetY(int num) {
        y = num;
    }

    public int GetX() { return x; }
    public int GetY() { return y; }

}

/*
 * Holds the core's health and level. While a wave is active and health is below 100, it adds
 * passiveHeal once 15 seconds have built up, capped at 100. It resets that timer whenever no wave
 * is active. LevelUp raises the heal amount and resets each shield generator's hp from its
 * DetermineHP.
 */
using UnityEngine;

public class CoreHandler : MonoBehaviour
{
    public int hp = 100;
    [Header("Core Attributes")]
    public int lvl;
    public int passiveHeal = 1;//This will determine the ammount of hp the core regenerates
    public Vector3 targetPath;

    MainHandler main;

    float passiveHealCountdown;

	void Awake()
	{
		main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
	}

	void Update()
	{
        if (main.waveStatus == MainHandler.WaveStatus.Active)
        {
            if (hp < 100)
            {
                passiveHealCountdown += Time.deltaTime;
                //Passive Regeneration
                if (passiveHealCountdown > 15)
                {
                    hp += passiveHeal;
                    if (hp > 100)
                    {
                        hp = 100;
                    }
                    passiveHealCountdown = 0;
                }
            }
        }
        else
        {
            passiveHealCountdown = 0;
        }
	}

    public void LevelUp()
    {
        lvl++;
        passiveHeal++;
        foreach (GameObject shieldGen in main.mapHandler.shieldGenList)
        {
            shieldGen.GetComponent<ShieldGenHandler>().hp = shieldGen.GetComponent<ShieldGenHandler>().DetermineHP();
        }
    }

    public int CalculateUpgradeCost()
    {
        // The cost grows with the square of (lvl - 1). At lvl 1 it is 0 * 750 + 100 = 100, and at
        // lvl 3 it is 4 * 750 + 100 = 3100.
        return Mathf.FloorToInt(Mathf.Pow((lvl - 1), 2) * 750) + 100;
    }
}

/*
 * Hands out strikers from a pool and charges shot power. getAnotherStriker takes the first pooled
 * striker, names it Striker, removes it from the pool and activates it. IncreasePower raises power
 * and the radial fill each frame until ShootStriker launches the current striker and resets both.
 * Strikers do not go back to the pool; ten more are created whenever it runs empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StrikerManager : MonoBehaviour
{
    public LevelManager levelmanager;

    public Levels currentLevel;

    public static StrikerManager ins;
    public Striker sample;
    public Transform pool;

    public List<Striker> StrikerPool = new List<Striker>();

    Striker current;

    public float power;
    bool powerIncreaserIsOn;

    public Image radial;

    private void Awake()
    {
        ins = this;
        createPool();
    }

    public void getAnotherStriker(Levels lvl)
    {

        currentLevel = lvl;

        // Refilling here means the list always has an entry at index 0.
        if (StrikerPool.Count < 1)
        {
            createPool();
        }

        current = StrikerPool[0];
        current.name = "Striker";
        StrikerPool.Remove(current);
        current.gameObject.SetActive(true);
    }

    void createPool()
    {
        for (int i = 0; i < 10; i++)
        {
            StrikerPool.Add(Instantiate(sample, sample.transform.position, Quaternion.identity, pool));
        }
    }

    public void ShootStriker()
    {
        if (current != null)
        {
            current.shoot(power);
        }

        radial.fillAmount = 0;

        // Stopping the charge coroutine by name and clearing the flag lets the next IncreasePower
        // call start a fresh charge.
        StopCoroutine("IncreasePowerIE");
        powerIncreaserIsOn = false;
        power = 0;

        current = null;
    }

    public Striker currentCutter()
    {
        return current;
    }

    public void strikerDestroyed(Striker obj, float delay)
    {
        levelmanager.strikerDestroyed();
    }

    public void IncreasePower()
    {
        if(powerIncreaserIsOn)
        {
            return;
        }

        powerIncreaserIsOn = true;
        StartCoroutine("IncreasePowerIE");
    }

    IEnumerator IncreasePowerIE()
    {
        radial.fillAmount = 0;
        while (true)
        {
            radial.fillAmount += 0.025f;

            power += 0.025f;

            // The clamp lifts the first step to 0.1 and caps power at 1, so power reaches 1 on the
            // 37th frame. The fill rises by 0.025 per frame and reaches full on the 40th.
            power = Mathf.Clamp(power, .1f, 1);
            yield return null;
        }
    }
}

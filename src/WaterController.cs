/*
 * Moves the water surface. waterLevel is its y position, kept between -7.45 and -1.025. Each frame
 * while the player is alive, the water rises with the number of running generators or, for a time
 * after one is destroyed, sinks. Difficulty grows over time: every 30 s the generator cap rises by
 * one, up to 12, and every 20 s increaseRate grows 1% and the sink duration lengthens. Generators
 * report through GeneratorUp and GeneratorDown.
 */
using UnityEngine;

public class WaterController : MonoBehaviour
{
    public GameObject Sonic;
    public float waterLevel;
    public float waterRate;

    public int generatorCount;
    public int generatorThreshold;
    public float generatorIncreaser;

    public float increaseRate;
    public float increaseThreshold;
    public float rateIncreaser;

    public GameObject[] generators;

    public float sinkTime;
    public float sinkTimer;
    public bool isSinking;
    public float sinkRate;

    Rigidbody2D theRB;


    // Start is called before the first frame update
    void Start() {
        waterLevel = -5;
        sinkTimer = 0.5f;
        transform.position = new Vector2(0, -5);
        generatorCount = 0;
        generatorThreshold = 3;
        increaseRate = 0.001f;
        increaseThreshold = 0.002f;
        rateIncreaser = 20;
        generatorIncreaser = 30;
    }

    // Update is called once per frame
    void Update() {
        if (!Sonic.GetComponent<PlayerController>().hasDrowned) {
        // if we are sinking, need to lower the level
        if (isSinking) {
            // While sinking, increaseThreshold is subtracted as well as sinkRate.
            waterLevel -= sinkRate + increaseThreshold;
            sinkTime -= Time.deltaTime;
            if (sinkTime <= 0) {
                isSinking = false;
            }
        }
        // otherwise we not sinking
        else {
            // Example with the starting values, increaseRate 0.001 and increaseThreshold 0.002:
            // with 1 generator the water falls 0.001 per frame, with 2 it holds, and with 3 it
            // rises 0.001.
            waterRate = increaseRate * generatorCount;
            waterLevel += waterRate - increaseThreshold;
        }

        // bounds checker
        if (waterLevel >= -1.025f) {
            waterLevel = -1.025f;
        }
        else if (waterLevel <= -7.45f) {
            // Reaching the floor ends sinking early.
            waterLevel = -7.45f;
            isSinking = false;
        }

        transform.position = new Vector2(0, waterLevel);


        // Each rise of the cap re-randomizes destroyed generators, replacing their parked 1-second
        // timer.
        if (generatorThreshold < 12) {
            generatorIncreaser -= Time.deltaTime;
            if (generatorIncreaser <= 0) {
                generatorThreshold += 1;
                for (int i = 0; i < generators.Length; ++i) {
                        generators[i].GetComponent<GeneratorController>().ResetRegenTime();
                    }
                generatorIncreaser = 30;
            }
        }

        rateIncreaser -= Time.deltaTime;
        if (rateIncreaser <= 0) {
            increaseRate *= 1.01f;
            sinkTimer += 0.0025f;
            rateIncreaser = 20;
        }
    }
    }

    /// <summary>
    /// Every still-destroyed generator waits one more second, spacing out rebuilds.
    /// </summary>
    public void GeneratorUp() {
        for (int i = 0; i < generators.Length; ++i) {
            if (generators[i].GetComponent<GeneratorController>().isDestroyed) {
                generators[i].GetComponent<GeneratorController>().WidenTime();
            }
        }
        generatorCount += 1;
    }

    public void GeneratorDown() {
        // If the count was at the cap, destroyed generators parked at 1 s get a fresh random
        // timer.
        if (generatorCount == generatorThreshold) {
            for (int i = 0; i < generators.Length; ++i) {
                generators[i].GetComponent<GeneratorController>().ResetRegenTime();
            }
        }
        generatorCount -= 1;
        isSinking = true;
        // Example: with increaseRate 0.001 and the level at -1.5, sinkRate is 0.00775, so the
        // water drops 0.00975 per frame for sinkTimer + 2 = 2.5 s.
        if (waterLevel > -2f) {
            if (increaseRate < 0.001f)
                sinkRate = increaseRate * 10.25f;
            else
                sinkRate = increaseRate * 7.75f;

            sinkTime = sinkTimer + 2;
        }
        else {
            // Lower down, the sink is gentler and lasts only sinkTimer.
            if (increaseRate < 0.001f)
                sinkRate = increaseRate * 5.5f;
            else
                sinkRate = increaseRate * 3.25f;

            sinkTime = sinkTimer;
        }

    }

}

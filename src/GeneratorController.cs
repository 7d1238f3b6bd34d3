/*
 * Models a generator that the player breaks by jumping into it and that rebuilds itself on a
 * timer. While it is destroyed its colliders are off, and regenTime counts down only while
 * WaterController's running count is below its threshold. At zero, Generate turns the colliders
 * back on and reports to WaterController, which adds a second to every other destroyed generator's
 * timer. A hit sets the timer to 9 s, spawns an explosion, lowers the water and bounces the
 * player.
 */
using UnityEngine;

public class GeneratorController : MonoBehaviour
{
    public GameObject Sonic;
    public GameObject water;
    public GameObject explosion;

    public float regenTime;
    public float regenRate1;
    public float regenRate2;
    public bool isDestroyed;

    private Animator anim;

    public AudioSource createSound;
    public AudioSource destroySound;

    Rigidbody2D theRB;

    BoxCollider2D theBox;
    PolygonCollider2D thePoly;

    // Start is called before the first frame update
    void Start()
    {
        isDestroyed = true;
        theRB = GetComponent<Rigidbody2D>();
        theBox = GetComponent<BoxCollider2D>();
        theBox.enabled = false;
        thePoly = GetComponent<PolygonCollider2D>();
        thePoly.enabled = false;
        anim = GetComponent<Animator>();
        regenRate1 = 3f;
        regenRate2 = 8f;
        // The first rebuild comes 3 to 8 seconds after the scene starts.
        regenTime = Random.Range(regenRate1, regenRate2);
    }

    // Update is called once per frame
    void Update()
    {   
        if (!Sonic.GetComponent<PlayerController>().hasDrowned) {

        if (isDestroyed && water.GetComponent<WaterController>().generatorCount < water.GetComponent<WaterController>().generatorThreshold) {
            regenTime -= Time.deltaTime;
            if (regenTime <= 0) {
                Generate();
            }
        }

        else if (water.GetComponent<WaterController>().generatorCount >= water.GetComponent<WaterController>().generatorThreshold) {
            // At the cap the timer is parked at 1, so once a slot frees this generator rebuilds
            // about a second later unless WaterController re-randomizes it through ResetRegenTime.
            regenTime = 1;
        }

        anim.SetBool("Destroyed", isDestroyed);
    }
    }

    void Generate() {
        createSound.Play();
        isDestroyed = false;
        water.GetComponent<WaterController>().GeneratorUp();
        theBox.enabled = true;
        thePoly.enabled = true;
    }

    void Destroy() {
        destroySound.Play();
        isDestroyed = true;
        // The explosion appears 0.225 units above the body's position.
        Instantiate(explosion, new Vector2(theRB.position.x, theRB.position.y + 0.225f), Quaternion.identity);
        water.GetComponent<WaterController>().GeneratorDown();
        theBox.enabled = false;
        thePoly.enabled = false;
        regenTime = 9;
    }

    public void OnTriggerEnter2D(Collider2D other) {
        // Reacts only to a collider tagged GeneratorCollider, only while built and only while the
        // player is alive.
        if (other.tag.Equals("GeneratorCollider") && !isDestroyed && !Sonic.GetComponent<PlayerController>().hasDrowned) {
            Destroy();
            Sonic.GetComponent<PlayerController>().GeneratorDesctruction();
        }
    }

    public void WidenTime() {
        regenTime += 1;
    }

    /// <summary>
    /// Running generators keep their timer; only destroyed ones get a new random 3 to 8 s wait.
    /// </summary>
    public void ResetRegenTime() {
        if (isDestroyed)
            regenTime = Random.Range(regenRate1, regenRate2);
    }


}

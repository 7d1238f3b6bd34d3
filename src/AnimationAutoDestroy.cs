using UnityEngine;

public class AnimationAutoDestroy : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Removes this object 0.6 seconds after it spawns, so the one-shot animation has time to
        // finish.
        Destroy(gameObject, 0.6f);
    }
}

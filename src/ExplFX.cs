/*
 * Once the longest-running particle system stops, stops and clears the whole effect, deactivates
 * it and returns it to the pool under ExplFX.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExplFX : MonoBehaviour
{
    public ParticleSystem top;
    public ParticleSystem longestPS;

    void Update()
    {
        if (longestPS.isStopped)
        {
            top.Stop(true);
            top.Clear(true);
            gameObject.SetActive(false);
            Pool.HideObject(gameObject, "ExplFX");
        }
    }
}

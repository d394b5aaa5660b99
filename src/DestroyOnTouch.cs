/*
 * Hides this object and its direct children the first time anything not tagged Trigger enters its
 * trigger, then plays its own particle system if it has one.
 */
using UnityEngine;

public class DestroyOnTouch : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag != "Trigger")
        {
            if (GetComponent<Renderer>().enabled)
            {
                int total_childs = transform.childCount;

                // Each direct child must have a Renderer.
                for (int count = 0; count < total_childs; ++count)
                {
                    transform.GetChild(count).GetComponent<Renderer>().enabled = false;
                }

                GetComponent<Renderer>().enabled = false;

                if (GetComponent<ParticleSystem>() != null)
                {
                    GetComponent<ParticleSystem>().Play();
                }
            }
        }
    }
}

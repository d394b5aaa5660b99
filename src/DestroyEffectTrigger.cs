/*
 * On any collision, bursts 7 to 9 particles and moves this object out to x = 200.
 */
using UnityEngine;

public class DestroyEffectTrigger : MonoBehaviour
{
    public ParticleSystem destroyParticles;

    private void OnCollisionEnter()
    {
        destroyParticles.Emit(Random.Range(7, 10));
        transform.position = Vector3.right * 200f;
    }
}

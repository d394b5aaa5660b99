/*
 * The first instance to run Start becomes the static survivor across scene loads and plays its
 * music; later instances do nothing. The Promo methods mute and restore all audio.
 */
using UnityEngine;

public class DontDestroy : MonoBehaviour
{
    private static DontDestroy scr;
    public AudioSource audioS;

    void Start()
    {
        if (scr == null)
        {
            scr = this;
            DontDestroyOnLoad(scr.gameObject);
            audioS.Play();
        }
    }

    public void PromoIsOn()
    {
        AudioListener.volume = 0f;
    }

    public void PromoIsOff()
    {
        AudioListener.volume = 1f;
    }
}

/*
 * Drives a looping day cycle and random weather. Awake caches the emission modules of the rain,
 * snow and sand systems and of their first children. Start records the audio volumes. Each Update
 * samples both gradients at the static gameTime, crossfades day and night ambience and counts down
 * to the next weather toggle; during weather it also counts down to the next lightning strike. The
 * static mapPreset set by weatherFor picks which effect and storm sound a toggle switches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DayNight : MonoBehaviour
{
    public Light sun;
    public Gradient sunColors;
    public Gradient skyColors;
    public Color cloudyColor;
    public AudioSource daySounds;
    public AudioSource nightSounds;
    private float daySoundsStartVolume;
    private float nightSoundsStartVolume;
    public ParticleSystem rainEffect;
    public ParticleSystem snowEffect;
    public ParticleSystem sandEffect;
    /// <summary>
    /// Static, so every instance shares one value; Update rewrites it each frame, bouncing between
    /// 0 and 1 rather than wrapping.
    /// </summary>
    public static float gameTime; //Range 0f .. 1f
    /// <summary>
    /// After Start inverts it, 24 means gameTime rises from 0 to 1 over 24 s and falls back over
    /// the next 24 s.
    /// </summary>
    public float gameDayLong = 24f;
    private bool weaterTrigger = false;
    private float weatherCountDown;
    private float lightningCounter;
    private float cloudsTimer = 2.0f;
    private float startingTime;
    private ParticleSystem.EmissionModule emissionModRain;
    private ParticleSystem.EmissionModule emissionModRain2;
    private ParticleSystem.EmissionModule emissionModSnow;
    private ParticleSystem.EmissionModule emissionModSnow2;
    private ParticleSystem.EmissionModule emissionModSand;
    private ParticleSystem.EmissionModule emissionModSand2;
    public AudioSource rainSounds;
    public AudioSource stormSounds;
    public AudioSource thunderSound;
    public static string mapPreset = "Summer";

    /// <summary>
    /// Unknown preset names leave the lightning countdown and night volume unchanged. Start
    /// overwrites nightSoundsStartVolume from the night source, so the volume set here only lasts
    /// if this runs after Start.
    /// </summary>
    public void weatherFor(string mapPresetName)
    {
        mapPreset = mapPresetName;

        if (mapPreset == "Summer")
        {
            lightningCounter = Random.Range(10f, 24f);
            nightSoundsStartVolume = 0.6f;
        }
        else
        {
            if (mapPreset == "Winter")
            {
                // The idle branch of Update only redraws countdowns under 10, so this one only
                // drops during weather and keeps lightning away for this preset.
                lightningCounter = 1000000f;
                nightSoundsStartVolume = 0.0f;
            }
            else
            {
                if (mapPreset == "Desert")
                {
                    lightningCounter = 1000000f;
                    nightSoundsStartVolume = 0.5f;
                }
            } 
        }
    }

    void Awake()
    {
        emissionModRain = rainEffect.emission;
        // Each weather effect needs a ParticleSystem as its first child.
        emissionModRain2 = rainEffect.transform.GetChild(0).GetComponent<ParticleSystem>().emission;
        emissionModSnow = snowEffect.emission;
        emissionModSnow2 = snowEffect.transform.GetChild(0).GetComponent<ParticleSystem>().emission;
        emissionModSand = sandEffect.emission;
        emissionModSand2 = sandEffect.transform.GetChild(0).GetComponent<ParticleSystem>().emission;
        weatherCountDown = Random.Range(0f, 64f);
        lightningCounter = Random.Range(10f, 24f);
        // Only build index 0 starts at a random point in the cycle; other scenes start at 0.
        if (SceneManager.GetActiveScene().buildIndex == 0) startingTime = Random.Range(0f, 1f);
        // Runs before Start inverts gameDayLong, so this first value uses the raw number until
        // Update replaces it.
        gameTime = Mathf.PingPong(Time.time * gameDayLong + startingTime, 1f);
    }

    void Start()
    {
        // Turns a duration into a rate: 24 becomes about 0.0417, so Time.time * gameDayLong
        // reaches 1 after 24 s.
        gameDayLong = 1f / gameDayLong;
        daySoundsStartVolume = daySounds.volume;
        nightSoundsStartVolume = nightSounds.volume;
        nightSounds.volume = 0f;
    }

    void Update()
    {
        gameTime = Mathf.PingPong(Time.time * gameDayLong + startingTime, 1f);
        sun.color = sunColors.Evaluate(gameTime);
        
        RenderSettings.ambientLight = skyColors.Evaluate(gameTime);

        if (weaterTrigger == false)
        {
            if (gameTime > 0.5f)
            {
                // Fades move 15% of the target volume per second, so a full fade takes about 6.7
                // s; a 0.6 target steps 0.09 per second. The else branches snap to the exact limit
                // once it is reached.
                if (nightSounds.volume < nightSoundsStartVolume)
                    nightSounds.volume += Time.deltaTime * nightSoundsStartVolume * 0.15f;
                else
                    nightSounds.volume = nightSoundsStartVolume;
                if (daySounds.volume > 0.0f)
                    daySounds.volume -= Time.deltaTime * daySoundsStartVolume * 0.15f;
                else
                    daySounds.volume = 0.0f;
            }
            else
            {
                if (nightSounds.volume > 0.0f)
                    nightSounds.volume -= Time.deltaTime * nightSoundsStartVolume * 0.15f;
                else
                    nightSounds.volume = 0f;

                if (daySounds.volume < daySoundsStartVolume)
                    daySounds.volume += Time.deltaTime * daySoundsStartVolume * 0.15f;
                else
                    daySounds.volume = daySoundsStartVolume;
            }
        }
        else
        {
            if (daySounds.volume > 0.0f)
                daySounds.volume -= Time.deltaTime * daySoundsStartVolume * 0.15f;
            else
                daySounds.volume = 0f;
            if (nightSounds.volume > 0.0f)
                nightSounds.volume -= Time.deltaTime * nightSoundsStartVolume * 0.15f;
            else
                nightSounds.volume = 0f;
        }

        // Dims by 0.15 per second toward about 0.3 only while weather is on and the 2 s
        // cloudsTimer is still positive; otherwise the timer refills toward 2 and intensity climbs
        // toward about 0.5.
        if (weaterTrigger == true && cloudsTimer > 0f)
        {
            cloudsTimer -= Time.deltaTime;
            if (sun.intensity > 0.3f)
                sun.intensity -= Time.deltaTime * 0.15f;
        }
        else
        {
            if (cloudsTimer < 2f)
            {
                cloudsTimer += Time.deltaTime;
                if (sun.intensity < 0.5f)
                    sun.intensity += Time.deltaTime * 0.15f;
            }
        }    

        weatherCountDown -= Time.deltaTime;
        if (weatherCountDown <= 0f)
        {
            weaterTrigger = !weaterTrigger;

            if (mapPreset == "Summer")
            {
                if (weaterTrigger)
                    rainSounds.Play();
                else
                    rainSounds.Stop();
                emissionModRain2.enabled = emissionModRain.enabled = weaterTrigger;
            }
            else
            {
                if (mapPreset == "Winter")
                {
                    if (weaterTrigger)
                        stormSounds.Play();
                    else
                        stormSounds.Stop();
                    emissionModSnow2.enabled = emissionModSnow.enabled = weaterTrigger;
                }
                else
                {
                    if (mapPreset == "Desert")
                    {
                        if (weaterTrigger)
                            stormSounds.Play();
                        else
                            stormSounds.Stop();
                        emissionModSand2.enabled = emissionModSand.enabled = weaterTrigger;
                    }
                }
            }

            // The first toggle comes 0–64 s after Awake; later ones come every 26–64 s.
            weatherCountDown = Random.Range(24f + 2f, 60f + 4f);
        }

        // After each strike the next comes in 5–24 s. Between weather events any countdown under
        // 10 is redrawn at 10–24 s, so the next event's first strike is at least 10 s in.
        if (weaterTrigger == true)
        {
            lightningCounter -= Time.deltaTime;
            if (lightningCounter <= 0)
            {
                lightningCounter = Random.Range(5f, 24f);
                StartCoroutine(LightningFX());
            }
        }
        else
        {
            if (lightningCounter < 10f)
                lightningCounter = Random.Range(10f, 24f);
        }
    }

    IEnumerator LightningFX()
    {
        // Later thunder is quieter: volume 1.0 at a 0.8 s delay, falling to 0.3 at a 1.5 s delay.
        float soundDelay = Random.Range(0.8f, 1.5f);
        float startSunInt = sun.intensity;
        // Double, halve back, double again, then restore the saved value, giving a 0.25 s flicker.
        sun.intensity *= 2f;
        sun.color = Color.white;
        yield return new WaitForSeconds(0.05f);
        sun.intensity *= 0.5f;
        sun.color = Color.white;
        yield return new WaitForSeconds(0.05f);
        sun.intensity *= 2f;
        sun.color = Color.white;
        yield return new WaitForSeconds(0.15f);
        sun.intensity = startSunInt;
        sun.color = Color.white;
        yield return new WaitForSeconds(soundDelay);
        thunderSound.volume = 1.8f - soundDelay;
        thunderSound.pitch = Random.Range(0.6f, 1.4f);
        thunderSound.Play();
    }
}

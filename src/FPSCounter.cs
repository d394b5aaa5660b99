/*
 * A coroutine samples frame count and real time over each frequency interval and writes the
 * rounded rate to the Text component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class FPSCounter : MonoBehaviour
{
    private Text txt;
    public float frequency = 0.5f;

    public int FramesPerSec { get; protected set; }

    void Start()
    {
        // Starting before txt is set works because the coroutine only touches txt after its first
        // wait.
        StartCoroutine(FPS());
        txt = gameObject.GetComponent<Text>();
    }

    private IEnumerator FPS()
    {
        for (; ; )
        {
            int lastFrameCount = Time.frameCount;
            float lastTime = Time.realtimeSinceStartup;
            yield return new WaitForSeconds(frequency);

            float timeSpan = Time.realtimeSinceStartup - lastTime;
            int frameCount = Time.frameCount - lastFrameCount;
            // For example, 31 frames over 0.52 s gives 59.6, shown as 60 fps.
            FramesPerSec = Mathf.RoundToInt(frameCount / timeSpan);
            txt.text = FramesPerSec.ToString() + " fps";
        }
    }
}

// Replacement for the EZCameraShake package, which no registry serves, written from its one caller
// (Obstacle): it moves the object it sits on and puts it back.
using System;
using System.Collections;
using UnityEngine;

namespace EZCameraShake;

public class CameraShaker : MonoBehaviour
{
    private Vector3 restPosition;
    private int shakes;

    /// <summary>
    /// Moves this object by up to magnitude, fading in over fadeInTime and out over fadeOutTime; higher
    /// roughness changes direction faster. Then puts it back.
    /// </summary>
    public void ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
    {
        if (shakes++ == 0) restPosition = transform.localPosition;
        StartCoroutine(Shake(magnitude, roughness, fadeInTime, fadeOutTime));
    }

    IEnumerator Shake(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
    {
        for (float t = 0; t < fadeInTime + fadeOutTime; t += Time.deltaTime)
        {
            float fade = t < fadeInTime ? t / fadeInTime : 1 - (t - fadeInTime) / fadeOutTime;
            float phase = t * roughness * 40f;
            transform.localPosition = restPosition + new Vector3(MathF.Sin(phase), MathF.Cos(phase * 1.3f), 0) * (magnitude * fade);
            yield return null;
        }
        if (--shakes == 0) transform.localPosition = restPosition;
    }
}

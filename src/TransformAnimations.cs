using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Tweens a scale or a colour to a target after a delay; ease "l" is linear, "eo" eases out.
/// </summary>
public class TransformAnimations : MonoBehaviour
{
    public static TransformAnimations ins;

    private void Awake()
    {
        ins = this;
    }

    public void scaleDownObj(Transform t, Vector3 to, float duration, string ease, float delay)
    {
        Vector3 from = Vector3.zero;
        StartCoroutine(tween(duration, ease, delay, () => from = t.localScale, k => t.localScale = Vector3.Lerp(from, to, k)));
    }

    public void changeColor(SpriteRenderer s, Color to, float duration, string ease, float delay)
    {
        Color from = default;
        StartCoroutine(tween(duration, ease, delay, () => from = s.color, k => s.color = Color.Lerp(from, to, k)));
    }

    /// <summary>
    /// The start value is read when the delay ends, so a tween queued behind another begins where
    /// that one left off.
    /// </summary>
    IEnumerator tween(float duration, string ease, float delay, Action begin, Action<float> step)
    {
        yield return new WaitForSeconds(delay);

        begin();

        for (float time = 0; time < duration; time += Time.deltaTime)
        {
            float k = time / duration;
            step(ease == "eo" ? 1 - (1 - k) * (1 - k) : k);
            yield return null;
        }

        step(1);
    }
}

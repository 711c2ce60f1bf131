// Stands in for the LeanTween plug-in (tweening): a real move tween, advanced by the player loop.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Only easeInOutSine exists here; the real LeanTween enum offers many more easing types.
/// </summary>
public enum LeanTweenType { easeInOutSine }

public class LTDescr
{
    internal GameObject target;
    internal Vector3 from;
    internal Vector3 to;
    internal float time;
    internal float elapsed;
    internal LeanTweenType? ease;
    internal Action onComplete;

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }
}

public static class LeanTween
{
    internal static readonly List<LTDescr> tweens = new List<LTDescr>();

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        var tween = new LTDescr { target = gameObject, from = gameObject.transform.position, to = to, time = time };
        tweens.Add(tween);
        return tween;
    }

    internal static void Update()
    {
        foreach (var tween in tweens.ToList())
        {
            tween.elapsed += Time.deltaTime;
            float t = Math.Min(1f, tween.elapsed / tween.time);
            if (tween.ease == LeanTweenType.easeInOutSine) t = (1 - MathF.Cos(MathF.PI * t)) / 2;
            if (tween.target != null) tween.target.transform.position = Vector3.Lerp(tween.from, tween.to, t);
            if (tween.elapsed < tween.time) continue;
            tweens.Remove(tween);
            tween.onComplete?.Invoke();
        }
    }
}

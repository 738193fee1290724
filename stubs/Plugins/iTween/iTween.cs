// Stand-in for iTween (Bob Berkebile's tweening library): MoveTo along a "path" or to a "position", then the
// completion message sent to "oncompletetarget". Driven by the DOTween stand-in's frame driver.
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class iTween
{
    public enum EaseType { easeOutSine }

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
        return hash;
    }

    // Moves the object's world position over "time" seconds (default 1), along a curve that starts at the current
    // position and passes through every point of "path".
    public static void MoveTo(GameObject target, Hashtable args)
    {
        var a = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        foreach (DictionaryEntry e in args) a[e.Key.ToString()] = e.Value;

        Transform tr = target.transform;
        var points = new List<Vector3> { tr.position };
        if (a.TryGetValue("path", out object path)) points.AddRange((Vector3[])path);
        else points.Add((Vector3)a["position"]);
        Vector3[] control = ControlPoints(points);

        float time = a.TryGetValue("time", out object t) ? Convert.ToSingle(t) : 1f;
        GameObject completeTarget = a.TryGetValue("oncompletetarget", out object ct) ? (GameObject)ct : target;
        string onComplete = a.TryGetValue("oncomplete", out object oc) ? (string)oc : null;
        a.TryGetValue("oncompleteparams", out object param);

        float u = 0;
        var tween = DOTween.Make(() => u, v => { u = v; tr.position = Interpolate(control, v); }, 1f, time, tr);
        tween.ease = a.TryGetValue("easetype", out object ease) ? ToEase(ease.ToString()) : Ease.OutExpo;
        tween.onComplete = () =>
        {
            if (onComplete != null && completeTarget != null) completeTarget.SendMessage(onComplete, param);
        };
    }

    // iTween's names are DOTween's with an "ease" prefix: easeOutSine is OutSine.
    static Ease ToEase(string name)
    {
        if (name.StartsWith("ease", StringComparison.OrdinalIgnoreCase)) name = name.Substring(4);
        return Enum.TryParse(name, true, out Ease ease) ? ease : Ease.OutExpo;
    }

    // The points with one extra at each end, extended in line with the first and last step.
    static Vector3[] ControlPoints(List<Vector3> points)
    {
        int n = points.Count;
        var c = new Vector3[n + 2];
        for (int i = 0; i < n; i++) c[i + 1] = points[i];
        c[0] = points[0] + (points[0] - points[n > 1 ? 1 : 0]);
        c[n + 1] = points[n - 1] + (points[n - 1] - points[n > 1 ? n - 2 : 0]);
        return c;
    }

    // Catmull-Rom curve through control[1..n], each section taking an equal share of t (0..1).
    static Vector3 Interpolate(Vector3[] c, float t)
    {
        int sections = c.Length - 3;
        if (sections < 1) return c[1];
        int s = Math.Min((int)Math.Floor(t * sections), sections - 1);
        if (s < 0) s = 0;
        float u = t * sections - s;
        Vector3 a = c[s], b = c[s + 1], d = c[s + 2], e = c[s + 3];
        return 0.5f * ((-a + 3f * b - 3f * d + e) * (u * u * u)
                       + (2f * a - 5f * b + 4f * d - e) * (u * u)
                       + (-a + d) * u
                       + 2f * b);
    }
}

// Stand-in for iTween (tween library not rebuilt): each call adds an iTween component that moves/rotates/scales/punches its object or feeds a value over `time` after `delay`, then sends oncomplete.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// Five of iTween's many ease types; others such as spring or easeOutBounce are not offered
    /// here.
    /// </summary>
    public enum EaseType { linear, easeInSine, easeOutCirc, easeInOutQuad, easeInOutElastic }

    public enum LoopType { loop }

    enum Kind { Move, Rotate, Scale, Punch, Value }

    Kind kind;
    // The call's arguments, keys in lower case (so "easeType"/"easetype", "isLocal"/"islocal" are the same key).
    Dictionary<string, object> args;
    float time = 1f;
    float delay;
    float waited;
    float elapsed;
    bool running;
    bool stopped;
    bool loop;
    bool isLocal;
    // No easetype given: ease out exponentially, iTween's default.
    EaseType? ease;

    Vector3 start;
    Vector3 end;
    // MoveTo along a path: the curve's points, starting where the object is when the tween starts.
    Vector3[] curve;
    float valueFrom;
    float valueTo;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable(args.Length / 2);
        // iTween logs an error and returns null for an odd number of arguments; here the unpaired
        // last one is dropped and the hash is still returned.
        for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, args); }

    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, Kind.Rotate, args); }

    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.Scale, args); }

    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, Kind.Value, args); }

    public static void PunchScale(GameObject target, Hashtable args) { Launch(target, Kind.Punch, args); }

    public static void PunchScale(GameObject target, Vector3 amount, float time)
    {
        Launch(target, Kind.Punch, Hash("amount", amount, "time", time));
    }

    // Stops every tween on the object (not its children), leaving it where the tweens had brought it.
    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
            tween.Dispose();
    }

    static void Launch(GameObject target, Kind kind, Hashtable hash)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        // Copied: callers go on adding keys to the same Hashtable for their next call.
        tween.args = new Dictionary<string, object>();
        foreach (DictionaryEntry e in hash) tween.args[e.Key.ToString().ToLower()] = e.Value;
        // iTween's speed and ignoretimescale keys have no effect here.
        if (tween.args.ContainsKey("time")) tween.time = Num(tween.args["time"]);
        if (tween.args.ContainsKey("delay")) tween.delay = Num(tween.args["delay"]);
        if (tween.args.ContainsKey("islocal")) tween.isLocal = (bool)tween.args["islocal"];
        if (tween.args.ContainsKey("easetype")) tween.ease = (EaseType)tween.args["easetype"];
        // Any looptype, even none, loops forever here; iTween plays none once and pingPong back
        // and forth.
        tween.loop = tween.args.ContainsKey("looptype");
    }

    static float Num(object o) { return Convert.ToSingle(o); }

    void Update()
    {
        if (stopped) return;
        float dt = Time.deltaTime;
        if (!running)
        {
            waited += dt;
            if (waited < delay) return;
            dt = waited - delay;
            Begin();
        }
        elapsed += dt;
        float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
        Apply(t);
        if (t < 1f) return;
        if (loop)
        {
            elapsed = 0f;
            return;
        }
        Dispose();
        string method = Arg("oncomplete") as string;
        if (string.IsNullOrEmpty(method)) return;
        GameObject receiver = Arg("oncompletetarget") as GameObject ?? gameObject;
        if (args.ContainsKey("oncompleteparams"))
            receiver.SendMessage(method, args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
        else
            receiver.SendMessage(method, SendMessageOptions.DontRequireReceiver);
    }

    object Arg(string key)
    {
        object value;
        return args.TryGetValue(key, out value) ? value : null;
    }

    // Start values are taken when the delay is over; a newer tween of the same kind ends an older one still running
    // on the object (value tweens never clash).
    void Begin()
    {
        running = true;
        if (kind != Kind.Value)
            foreach (iTween other in GetComponents<iTween>())
                if (other != this && other.running && !other.stopped && other.kind == kind)
                    other.Dispose();
        Transform t = transform;
        switch (kind)
        {
            case Kind.Move:
                start = isLocal ? t.localPosition : t.position;
                end = start;
                if (args.ContainsKey("path"))
                {
                    List<Vector3> points = new List<Vector3>();
                    object path = args["path"];
                    if (path is Transform[])
                        foreach (Transform p in (Transform[])path) points.Add(isLocal ? p.localPosition : p.position);
                    else
                        points.AddRange((Vector3[])path);
                    // The current position is put first unless the path already begins there, as
                    // with iTween's default movetopath; a movetopath of false is ignored here.
                    if (points.Count > 0 && points[0] != start) points.Insert(0, start);
                    curve = points.ToArray();
                    break;
                }
                if (args.ContainsKey("position"))
                {
                    object p = args["position"];
                    end = p is Transform ? ((Transform)p).position : (Vector3)p;
                }
                end = Axes(end);
                break;
            case Kind.Rotate:
                start = isLocal ? t.localRotation.eulerAngles : t.rotation.eulerAngles;
                end = start;
                if (args.ContainsKey("rotation"))
                {
                    object r = args["rotation"];
                    end = r is Transform ? ((Transform)r).eulerAngles : (Vector3)r;
                }
                end = Axes(end);
                break;
            case Kind.Scale:
                start = t.localScale;
                end = start;
                if (args.ContainsKey("scale"))
                {
                    object s = args["scale"];
                    end = s is Transform ? ((Transform)s).localScale : (Vector3)s;
                }
                end = Axes(end);
                break;
            case Kind.Punch:
                start = t.localScale;
                end = args.ContainsKey("amount") ? (Vector3)args["amount"] : Axes(Vector3.zero);
                break;
            case Kind.Value:
                valueFrom = Num(args["from"]);
                valueTo = Num(args["to"]);
                break;
        }
    }

    // The single-axis keys ("x", "y", "z") override the matching part of the target.
    Vector3 Axes(Vector3 v)
    {
        if (args.ContainsKey("x")) v.x = Num(args["x"]);
        if (args.ContainsKey("y")) v.y = Num(args["y"]);
        if (args.ContainsKey("z")) v.z = Num(args["z"]);
        return v;
    }

    void Apply(float t)
    {
        float e = t >= 1f ? 1f : Ease(t);
        Transform tr = transform;
        switch (kind)
        {
            case Kind.Move:
                Vector3 p = curve != null ? PathSpline.PointAt(curve, e) : start + (end - start) * e;
                if (t >= 1f && curve != null) p = curve[curve.Length - 1];
                if (isLocal) tr.localPosition = p; else tr.position = p;
                break;
            case Kind.Rotate:
                Vector3 a = new Vector3(start.x + DeltaAngle(start.x, end.x) * e, start.y + DeltaAngle(start.y, end.y) * e,
                    start.z + DeltaAngle(start.z, end.z) * e);
                if (t >= 1f) a = end;
                if (isLocal) tr.localRotation = Quaternion.Euler(a); else tr.rotation = Quaternion.Euler(a);
                break;
            case Kind.Scale:
                tr.localScale = start + (end - start) * e;
                break;
            case Kind.Punch:
                // A shake that dies away and leaves the scale where it started.
                float k = t >= 1f ? 0f : Mathf.Sin(t * Mathf.PI * 6f) * (1f - t) * (1f - t);
                tr.localScale = start + end * k;
                break;
            case Kind.Value:
                float value = valueFrom + (valueTo - valueFrom) * e;
                // Only value tweens send onupdate here; iTween sends it from every tween type each
                // frame.
                string method = Arg("onupdate") as string;
                if (string.IsNullOrEmpty(method)) break;
                GameObject receiver = Arg("onupdatetarget") as GameObject ?? gameObject;
                receiver.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
                break;
        }
    }

    static float DeltaAngle(float from, float to)
    {
        float d = (to - from) % 360f;
        if (d > 180f) d -= 360f;
        if (d < -180f) d += 360f;
        return d;
    }

    float Ease(float t)
    {
        if (ease == null) return 1f - Mathf.Pow(2f, -10f * t);
        switch (ease.Value)
        {
            case EaseType.easeInSine:
                return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
            case EaseType.easeOutCirc:
                return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
            case EaseType.easeInOutQuad:
                return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case EaseType.easeInOutElastic:
                if (t <= 0f) return 0f;
                float c = 2f * Mathf.PI / 4.5f;
                if (t < 0.5f) return -0.5f * Mathf.Pow(2f, 20f * t - 10f) * Mathf.Sin((20f * t - 11.125f) * c);
                return 0.5f * Mathf.Pow(2f, -20f * t + 10f) * Mathf.Sin((20f * t - 11.125f) * c) + 1f;
            default:
                return t;
        }
    }

    void Dispose()
    {
        stopped = true;
        Destroy(this);
    }
}

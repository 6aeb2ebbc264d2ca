// Stand-in for the iTween plug-in: MoveTo moves an object's x and y linearly over "time" seconds, frame by frame, and ends exactly on the target; Pause and Resume stop and restart it.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear }

    Hashtable args;
    Vector3 from;
    float elapsed;
    bool paused;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
            hash[args[i]] = args[i + 1];
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        iTween tween = target.GetComponent<iTween>() ?? target.AddComponent<iTween>();
        tween.args = args;
        tween.from = target.transform.position;
        tween.elapsed = 0;
        tween.paused = false;
    }

    public static void Pause(GameObject target)
    {
        SetPaused(target, true);
    }

    public static void Resume(GameObject target)
    {
        SetPaused(target, false);
    }

    static void SetPaused(GameObject target, bool value)
    {
        iTween tween = target?.GetComponent<iTween>();
        if (tween != null)
            tween.paused = value;
    }

    void Update()
    {
        if (paused || args == null)
            return;

        elapsed += Time.deltaTime;
        // Only time, x and y are read; other keys such as easetype or delay are ignored, so motion
        // is always linear here, while iTween honours them.
        float t = elapsed / Convert.ToSingle(args["time"]);
        Vector3 p = transform.position;
        p.x = Step("x", from.x, p.x, t);
        p.y = Step("y", from.y, p.y, t);
        transform.position = p;

        if (t >= 1)
            args = null;
    }

    float Step(string axis, float start, float current, float t)
    {
        if (!args.ContainsKey(axis))
            return current;
        float end = Convert.ToSingle(args[axis]);
        return t >= 1 ? end : start + (end - start) * t;
    }
}

// Stand-in for the iTween plug-in: MoveTo/ScaleTo/ValueTo/Stop driven by a component on the target, with oncomplete/onupdate messages.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
        easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
        easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce,
        easeInOutBounce, easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic,
        easeInOutElastic, punch
    }

    public enum LoopType { none, loop, pingPong }

    enum Kind { Move, Scale, Value }

    /// <summary>"move", "scale" or "value".</summary>
    public string type;
    public float time = 1f;
    public float delay = 0f;
    public EaseType easeType = EaseType.easeOutExpo;
    public LoopType loopType = LoopType.none;
    public bool isRunning;

    Kind mKind;
    Hashtable mArgs;
    bool mLocal;
    Vector3[] mPoints;      // start, (path points...), end
    float mFrom, mTo;       // ValueTo
    float mElapsed;
    bool mReverse;
    bool mStartSent;

    /// <summary>Builds the argument table from name/value pairs.</summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        for (int i = 0; i < args.Length - 1; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>Moves target to "position", to "x"/"y"/"z", or along "path" (world points unless "islocal").</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        if (target == null || args == null) return;
        iTween tw = Launch(target, args, Kind.Move, "move");
        tw.mLocal = Bool(args, "islocal");
        Transform t = target.transform;
        Vector3 start = tw.mLocal ? t.localPosition : t.position;
        if (args["path"] is Vector3[] path && path.Length > 0)
        {
            tw.mPoints = new Vector3[path.Length + 1];
            tw.mPoints[0] = start;
            Array.Copy(path, 0, tw.mPoints, 1, path.Length);
        }
        else
        {
            Vector3 end = start;
            if (args["position"] is Vector3 p) end = p;
            else if (args["position"] is Transform pt) end = tw.mLocal ? pt.localPosition : pt.position;
            end = Axes(args, end);
            tw.mPoints = new[] { start, end };
        }
    }

    /// <summary>Scales target (local scale) to "scale" or to "x"/"y"/"z".</summary>
    public static void ScaleTo(GameObject target, Hashtable args)
    {
        if (target == null || args == null) return;
        iTween tw = Launch(target, args, Kind.Scale, "scale");
        Vector3 start = target.transform.localScale;
        Vector3 end = start;
        if (args["scale"] is Vector3 s) end = s;
        else if (args["scale"] is Transform st) end = st.localScale;
        end = Axes(args, end);
        tw.mPoints = new[] { start, end };
    }

    /// <summary>Sends "onupdate" with the value going from "from" to "to" (numbers), then "oncomplete".</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        if (target == null || args == null) return;
        iTween tw = Launch(target, args, Kind.Value, "value");
        // Only numbers are read here. A Vector3, Color or Rect "from" or "to", which iTween's
        // ValueTo accepts, fails Convert.ToSingle and falls back to 0.
        tw.mFrom = Float(args, "from", 0f);
        tw.mTo = Float(args, "to", 0f);
    }

    /// <summary>Stops (and removes) every iTween on target.</summary>
    public static void Stop(GameObject target)
    {
        if (target == null) return;
        foreach (iTween tw in target.GetComponents<iTween>())
        {
            tw.isRunning = false;
            tw.enabled = false;
            Destroy(tw);
        }
    }

    static iTween Launch(GameObject target, Hashtable args, Kind kind, string typeName)
    {
        // a new tween of the same kind replaces the running one, as iTween does
        foreach (iTween old in target.GetComponents<iTween>())
        {
            if (old.type == typeName)
            {
                old.isRunning = false;
                old.enabled = false;
                Destroy(old);
            }
        }
        iTween tw = target.AddComponent<iTween>();
        tw.type = typeName;
        tw.mKind = kind;
        tw.mArgs = args;
        tw.time = Float(args, "time", 1f);
        // iTween works out the duration from "speed" and the distance to travel; here a speed with
        // no time just gives a one-second tween.
        if (args.ContainsKey("speed") && !args.ContainsKey("time")) tw.time = 1f;
        tw.delay = Float(args, "delay", 0f);
        if (args["easetype"] is EaseType e) tw.easeType = e;
        if (args["looptype"] is LoopType l) tw.loopType = l;
        tw.isRunning = true;
        return tw;
    }

    void Update()
    {
        if (!isRunning) return;
        // iTween's "ignoretimescale" argument is not read here, so the tween always advances by
        // the scaled Time.deltaTime.
        float dt = Time.deltaTime;
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f) return;
            dt = -delay;
            delay = 0f;
        }
        if (!mStartSent)
        {
            mStartSent = true;
            Callback("onstart", mArgs["onstartparams"]);
        }
        mElapsed += dt;
        if (mElapsed < time)
        {
            float f = Ease(mElapsed / time);
            Apply(mReverse ? 1f - f : f);
            if (mKind == Kind.Value) Callback("onupdate", Value(mReverse ? 1f - f : f));
            return;
        }

        // end of one run: the end value, then oncomplete
        Apply(mReverse ? 0f : 1f);
        if (mKind == Kind.Value) Callback("onupdate", Value(mReverse ? 0f : 1f));
        if (loopType == LoopType.none)
        {
            isRunning = false;
            Destroy(this);
        }
        else
        {
            mElapsed = 0f;
            if (loopType == LoopType.pingPong) mReverse = !mReverse;
        }
        Callback("oncomplete", mArgs["oncompleteparams"]);
    }

    void Apply(float f)
    {
        if (mPoints == null) return;
        Vector3 v = PointAt(f);
        Transform t = transform;
        if (mKind == Kind.Move)
        {
            if (mLocal) t.localPosition = v;
            else t.position = v;
        }
        else if (mKind == Kind.Scale)
        {
            t.localScale = v;
        }
    }

    // piecewise-linear along the points
    Vector3 PointAt(float f)
    {
        int segments = mPoints.Length - 1;
        if (segments <= 0) return mPoints[0];
        if (f <= 0f) return mPoints[0];
        if (f >= 1f) return mPoints[segments];
        // iTween runs a path through a Catmull-Rom curve; here the points are joined by straight
        // segments. For example, three points give two segments, so f = 0.75 gives pos 1.5, i = 1
        // and u = 0.5, which is halfway along the second segment.
        float pos = f * segments;
        int i = Math.Min((int)pos, segments - 1);
        float u = pos - i;
        return mPoints[i] + (mPoints[i + 1] - mPoints[i]) * u;
    }

    float Value(float f) { return mFrom + (mTo - mFrom) * f; }

    void Callback(string name, object arg)
    {
        if (mArgs == null || !(mArgs[name] is string method) || string.IsNullOrEmpty(method)) return;
        GameObject receiver = mArgs[name + "target"] as GameObject;
        if (receiver == null) receiver = gameObject;
        receiver.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
    }

    float Ease(float t)
    {
        t = Mathf.Clamp01(t);
        switch (easeType)
        {
            case EaseType.linear: return t;
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return t * (2f - t);
            case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
            case EaseType.easeInCubic: return t * t * t;
            case EaseType.easeOutCubic: { float u = t - 1f; return u * u * u + 1f; }
            case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : (t - 1f) * (2f * t - 2f) * (2f * t - 2f) + 1f;
            case EaseType.easeInSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
            case EaseType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
            case EaseType.easeInOutSine: return (float)(-(Math.Cos(Math.PI * t) - 1) / 2);
            case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
            case EaseType.easeInExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * t - 10);
            // Every other ease type (quart, quint, circ, bounce, back, elastic, spring, punch)
            // runs linearly here, unlike iTween, which gives each one its own curve.
            default: return t;
        }
    }

    static Vector3 Axes(Hashtable args, Vector3 v)
    {
        if (args.ContainsKey("x")) v.x = Float(args, "x", v.x);
        if (args.ContainsKey("y")) v.y = Float(args, "y", v.y);
        if (args.ContainsKey("z")) v.z = Float(args, "z", v.z);
        return v;
    }

    static float Float(Hashtable args, string key, float fallback)
    {
        object o = args[key];
        if (o == null) return fallback;
        try { return Convert.ToSingle(o, System.Globalization.CultureInfo.InvariantCulture); }
        catch (Exception) { return fallback; }
    }

    static bool Bool(Hashtable args, string key)
    {
        object o = args[key];
        return o is bool b && b;
    }
}

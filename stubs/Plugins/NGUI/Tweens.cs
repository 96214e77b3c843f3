// Stand-in for NGUI: UITweener and the tweens src/ uses (TweenAlpha, TweenPosition, TweenScale, TweenWidth, TweenHeight).
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
    public enum Style { Once, Loop, PingPong }

    /// <summary>The tween whose onFinished is running (null otherwise).</summary>
    public static UITweener current;

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float delay = 0f;
    public float duration = 1f;
    public bool steeperCurves = false;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    public GameObject eventReceiver;
    public string callWhenFinished;

    bool mStarted;
    float mDelayLeft;
    float mAmountPerDelta = 1000f;
    float mDuration = 0f;
    float mFactor = 0f;
    bool mEndApplied;
    List<EventDelegate> mTemp;

    /// <summary>Factor change per second (negative when playing in reverse).</summary>
    public float amountPerDelta
    {
        get
        {
            if (duration == 0f) return 1000f * Math.Sign(mAmountPerDelta == 0f ? 1f : mAmountPerDelta);
            if (mDuration != duration)
            {
                mDuration = duration;
                mAmountPerDelta = Math.Abs(1f / duration) * (mAmountPerDelta < 0f ? -1f : 1f);
            }
            return mAmountPerDelta;
        }
    }

    protected virtual void Start() { Update(); }

    protected virtual void Update()
    {
        // Always uses scaled Time.deltaTime here, whereas NGUI's UITweener has an ignoreTimeScale
        // setting that lets a tween run on real time while the game is paused or slowed.
        float delta = Time.deltaTime;
        if (!mStarted)
        {
            delta = 0f;
            mStarted = true;
            mDelayLeft = delay;
        }
        if (mDelayLeft > 0f)
        {
            mDelayLeft -= delta;
            if (mDelayLeft > 0f) return;
            delta = -mDelayLeft;
            mDelayLeft = 0f;
        }

        float apd = amountPerDelta;
        mFactor += duration == 0f ? (apd < 0f ? -1f : 1f) : apd * delta;

        if (style == Style.Loop)
        {
            if (mFactor > 1f) mFactor -= (float)Math.Floor(mFactor);
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f)
            {
                mFactor = 1f - (mFactor - (float)Math.Floor(mFactor));
                mAmountPerDelta = -mAmountPerDelta;
            }
            else if (mFactor < 0f)
            {
                mFactor = -mFactor;
                mFactor -= (float)Math.Floor(mFactor);
                mAmountPerDelta = -mAmountPerDelta;
            }
        }

        if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            if (!mEndApplied) Sample(mFactor, true);
            mEndApplied = false;
            enabled = false;
            Finish();
        }
        else
        {
            Sample(mFactor, false);
        }
    }

    void Finish()
    {
        UITweener before = current;
        current = this;
        try
        {
            if (onFinished != null)
            {
                // callbacks may re-arm this tween: they see a fresh list; the old ones that are
                // not one-shot are kept afterwards
                mTemp = onFinished;
                onFinished = new List<EventDelegate>();
                EventDelegate.Execute(mTemp);
                foreach (EventDelegate ed in mTemp)
                    if (ed != null && !ed.oneShot) EventDelegate.Add(onFinished, ed, ed.oneShot);
                mTemp = null;
            }
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
                eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
        }
        finally
        {
            current = before;
        }
    }

    public void SetOnFinished(EventDelegate.Callback del) { EventDelegate.Set(onFinished, del); }

    /// <summary>Applies the tween at the given factor, through the easing method.</summary>
    public void Sample(float factor, bool isFinished)
    {
        float val = Mathf.Clamp01(factor);
        switch (method)
        {
            case Method.EaseIn:
                val = 1f - (float)Math.Sin(0.5 * Math.PI * (1f - val));
                if (steeperCurves) val *= val;
                break;
            case Method.EaseOut:
                val = (float)Math.Sin(0.5 * Math.PI * val);
                if (steeperCurves) { val = 1f - val; val = 1f - val * val; }
                break;
            case Method.EaseInOut:
                // The steeperCurves flag is ignored for EaseInOut in this stub, while NGUI
                // sharpens this curve too when the flag is set.
                val = val - (float)(Math.Sin(2.0 * Math.PI * val) / (2.0 * Math.PI));
                break;
            case Method.BounceIn:
                val = 1f - Bounce(1f - val);
                break;
            case Method.BounceOut:
                val = Bounce(val);
                break;
        }
        // The eased value goes straight to OnUpdate here, while NGUI also passes it through the
        // tweener's animationCurve first.
        OnUpdate(val, isFinished);
    }

    static float Bounce(float t)
    {
        if (t < 1f / 2.75f) return 7.5625f * t * t;
        if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }

    public void PlayForward() { Play(true); }

    /// <summary>Plays from the current factor in the given direction.</summary>
    public void Play(bool forward)
    {
        mAmountPerDelta = Math.Abs(amountPerDelta);
        if (!forward) mAmountPerDelta = -mAmountPerDelta;
        mEndApplied = false;
        if (!enabled)
        {
            enabled = true;
            mStarted = false;
        }
        Update();
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    /// <summary>Gets or adds T on go and restarts it forward with the given duration (NGUI's UITweener.Begin).</summary>
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        comp.mStarted = false;
        comp.mEndApplied = false;
        comp.mFactor = 0f;
        comp.duration = duration;
        comp.mDuration = duration;
        comp.delay = 0f;
        comp.mAmountPerDelta = duration > 0f ? 1f / duration : 1000f;
        comp.style = Style.Once;
        comp.eventReceiver = null;
        comp.callWhenFinished = null;
        comp.onFinished.Clear();
        if (comp.mTemp != null) comp.mTemp.Clear();
        comp.enabled = true;
        return comp;
    }

    /// <summary>A zero duration applies the end value at once; the tween then finishes on its next Update.</summary>
    protected void ApplyEndNow()
    {
        // NGUI's typed Begin methods, given a duration of zero or less, sample the end value and
        // disable the tween at once. Here the tween stays enabled, and its next Update finishes
        // it: duration 0 pushes the factor past 1, the end is not sampled again, and onFinished
        // then runs.
        Sample(1f, true);
        mFactor = 1f;
        mEndApplied = true;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    UIRect mRect;
    float mFallback = 1f;
    bool mCached;

    void Cache()
    {
        mCached = true;
        mRect = GetComponent<UIRect>();
        if (mRect == null) mRect = GetComponentInChildren<UIRect>();
    }

    /// <summary>The alpha of the UIRect (widget or panel) on this object, or the first one under it.</summary>
    public float value
    {
        get
        {
            if (!mCached) Cache();
            return mRect != null ? mRect.alpha : mFallback;
        }
        set
        {
            if (!mCached) Cache();
            if (mRect != null) mRect.alpha = value;
            else mFallback = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished) { value = from + (to - from) * factor; }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        if (duration <= 0f) comp.ApplyEndNow();
        return comp;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;
    public bool worldSpace = false;

    public Vector3 value
    {
        get { return worldSpace ? transform.position : transform.localPosition; }
        set
        {
            if (worldSpace) transform.position = value;
            else transform.localPosition = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos) { return Begin(go, duration, pos, false); }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos, bool worldSpace)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.worldSpace = worldSpace;
        comp.from = comp.value;
        comp.to = pos;
        if (duration <= 0f) comp.ApplyEndNow();
        return comp;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 value
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = comp.value;
        comp.to = scale;
        if (duration <= 0f) comp.ApplyEndNow();
        return comp;
    }
}

/// <summary>What TweenWidth and TweenHeight share: an int size of the object's widget.</summary>
public abstract class TweenWidgetSize : UITweener
{
    public int from = 100;
    public int to = 100;

    UIWidget mWidget;

    public UIWidget cachedWidget
    {
        get
        {
            if (mWidget == null) mWidget = GetComponent<UIWidget>();
            return mWidget;
        }
    }

    public abstract int value { get; set; }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.RoundToInt(from * (1f - factor) + to * factor);
    }

    protected static T Begin<T>(UIWidget widget, float duration, int from, int to) where T : TweenWidgetSize
    {
        T comp = Begin<T>(widget.gameObject, duration);
        comp.from = from;
        comp.to = to;
        if (duration <= 0f) comp.ApplyEndNow();
        return comp;
    }
}

public class TweenWidth : TweenWidgetSize
{
    public override int value
    {
        get { return cachedWidget != null ? cachedWidget.width : 0; }
        set { if (cachedWidget != null) cachedWidget.width = value; }
    }

    public static TweenWidth Begin(UIWidget widget, float duration, int width) => Begin<TweenWidth>(widget, duration, widget.width, width);
}

public class TweenHeight : TweenWidgetSize
{
    public override int value
    {
        get { return cachedWidget != null ? cachedWidget.height : 0; }
        set { if (cachedWidget != null) cachedWidget.height = value; }
    }

    public static TweenHeight Begin(UIWidget widget, float duration, int height) => Begin<TweenHeight>(widget, duration, widget.height, height);
}


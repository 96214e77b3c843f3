/*
 * Base for quest result pages. IsWait is true from Start until Init, and Finish sets it again
 * before running its action immediately. Pop_QuestResult.NextPage ignores taps while the page
 * waits.
 */
using UnityEngine;

public abstract class QuestResultParts : MonoBehaviour
{
    public abstract Pop_QuestResult.Status status
    {
        get;
    }

    public Pop_QuestResult parent
    {
        get;
        set;
    }

    public bool IsWait
    {
        get;
        protected set;
    }

    protected virtual void Start()
    {
        IsWait = true;
    }

    public virtual void Init()
    {
        IsWait = false;
    }

    public virtual void Finish( System.Action action )
    {
        IsWait = true;
        action();
    }
}

/*
 * Shows a quest-detail popup that slides in and then offers going forward to the room's memory
 * quest or going back. A small state field gates the buttons: they do nothing while status is
 * Wait, which covers the slide animation and the time after any press. Moving on defers the
 * sequence change by a frame and routes it through the current popup when one is open.
 */
using UnityEngine;
using System;

public class Pop_MemoryQuest : SeqPopup
{
    public Seq_QuestMap parent { get; set; }
    /// <summary>
    /// Parsed from parent.nowQuest.position on each access, so parent must be set and hold a
    /// current quest.
    /// </summary>
    public MapPosition questPos
    {
        get
        {
            return MasterConverter.StrToMapPosition(parent.nowQuest.position);
        }
    }

    public Transform window;
    public QuestItem detail;

    private Status status;
    protected override void Start()
    {
        base.Start();
        main.Instance.ShowTopStatus(true);
        // Set to Wait before the slide starts so button presses are ignored until the window
        // reaches its place.
        status = Status.Wait;
        StartCoroutine(IEnums.WaitCoroutine(IEnums.MovePosition(this.window, Vector3.zero, 10), delegate {
            status = Status.TypeSelect;
        }));
        // detail reads parent.nowQuest, so parent must be assigned before Start runs.
        detail.Set(parent.nowQuest);
    }
    public void NextButton()
    {
        // Both active states do the same thing: switch to MyRoom, call GotoMemoryQuest on the new
        // room once the change has run, and close this popup.
        switch(status)
        {
            case Status.TypeSelect:
                ChangeSequence("MyRoom", delegate() {
                    Seq_Room room = (Seq_Room)SequenceManager.Instance.CurSeq;
                    room.GotoMemoryQuest();
                });
                Close();
                break;
            case Status.DispDetail:
                ChangeSequence("MyRoom", delegate() {
                    Seq_Room room = (Seq_Room)SequenceManager.Instance.CurSeq;
                    room.GotoMemoryQuest();
                });
                Close();
                break;
        }
        // Reset after any press, so a second press is ignored.
        status = Status.Wait;
    }
    public void PrevButton()
    {
        // From TypeSelect this returns to the previous sequence. From DispDetail the window slides
        // back to zero and TypeSelect is restored when the slide ends.
        switch(status)
        {
        	case Status.TypeSelect:
                SequenceManager.Instance.BackSequence();
                break;
            case Status.DispDetail:
                StartCoroutine(IEnums.WaitCoroutine(IEnums.MovePosition(this.window, Vector3.zero, 10), delegate {
                    status = Status.TypeSelect;
                }));
                break;
        }
        status = Status.Wait;
    }

    private enum Status
    {
        TypeSelect,
        DispDetail,
        Wait,
    }

    // 
    // PRIVATE FUNCTIONS
    //
    private void ChangeSequence(string next, Action changed = null)
    {
        // Does nothing, callback included, if the requested prefab is already the current one.
        if (SequenceManager.Instance.CurPrefabName == next) return;
        // The switch and the callback run on the next frame, after the Close that follows the call
        // has taken effect.
        StartCoroutine(IEnums.NextFrame(delegate() {
            // If a popup is open at that moment, it performs the change; otherwise the current
            // sequence does.
            if(SequenceManager.Instance.CurPopup)
            {
                SequenceManager.Instance.CurPopup.ChangeSequence(next);
            }
            else
            {
                SequenceManager.Instance.CurSeq.ChangeSequence(next);
            }
            if(changed != null) changed();
        }));
    }
}

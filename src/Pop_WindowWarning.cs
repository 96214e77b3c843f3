/*
 * General warning popup: Init sets the title, the description and an optional confirm button that
 * hands a caller-chosen value back, and the progress methods forward to an attached
 * BootLoadProgressManager.
 */
using System;
using UnityEngine;

public class Pop_WindowWarning : SeqPopup
{
    public BootLoadProgressManager prog_man;

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// _return_param is passed unchanged to on_confirm, so 3 gives on_confirm(3) and one callback
    /// can tell warnings apart; it defaults to 0.
    /// </summary>
    public void Init(string title, string description, bool _use_conf_button, Action<int> on_confirm, int _return_param = 0)
    {
        GameObject label_title = Util.Find(gameObject, "label_title");
        label_title.GetComponent<UILabel>().text = title;

        GameObject label_description = Util.Find(gameObject, "label_description");
        label_description.GetComponent<UILabel>().text = description;

        #region conf_button

        GameObject button_confirm = Util.Find(gameObject, "button_confirm");
        // When the button is hidden, it gets no handler, so on_confirm is never called through it.
        if (_use_conf_button)
        {
            button_confirm.SetActive(true);
            UI_Utils.SetButton(gameObject, "button_confirm", () =>
            {
                // The handler nulls itself first, so on_confirm and Close run only once.
                UI_Utils.SetButton(gameObject, "button_confirm", null);

                if (on_confirm != null)
                {
                    on_confirm(_return_param);
                }

                Close();
            });
        }
        else
        {
            button_confirm.SetActive(false);
        }

        #endregion
    }

    public void StartProgress()
    {
        // Each progress call does nothing if prog_man was not assigned.
        if (null != prog_man)
        {
            prog_man.StartProgress();
        }
    }

    public void StopProgress()
    {
        if (null != prog_man)
        {
            prog_man.StopProgress();
        }
    }

    public void SetProgressPosition(Vector3 _pos)
    {
        if (null != prog_man)
        {
            prog_man.SetPosition(_pos);
        }
    }
}

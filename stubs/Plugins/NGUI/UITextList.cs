// Stand-in for NGUI: UITextList (a scrolling list of text paragraphs shown in a label).
using System.Collections.Generic;
using UnityEngine;

public class UITextList : MonoBehaviour
{
    public UILabel textLabel;
    public int paragraphHistory = 100;

    readonly List<string> mParagraphs = new List<string>();
    float mScroll = 0f;

    /// <summary>0 = top, 1 = bottom.</summary>
    public float scrollValue
    {
        get { return mScroll; }
        set { mScroll = Mathf.Clamp01(value); }
    }

    public void Clear()
    {
        mParagraphs.Clear();
        UpdateLabel();
    }

    public void Add(string text)
    {
        mParagraphs.Add(text ?? "");
        while (paragraphHistory > 0 && mParagraphs.Count > paragraphHistory) mParagraphs.RemoveAt(0);
        UpdateLabel();
    }

    void UpdateLabel()
    {
        if (textLabel != null) textLabel.text = string.Join("\n", mParagraphs);
    }
}

// Stand-in for NGUI: UILabel (text, font size, spacing, overflow and an estimated printed size).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Overflow { ShrinkContent, ClampContent, ResizeHeight, ResizeFreely }

    [SerializeField] string mText = "";
    [SerializeField] int mFontSize = 16;
    [SerializeField] int mSpacingX = 0;
    [SerializeField] int mSpacingY = 0;
    [SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
    [SerializeField] Color mEffectColor = Color.black;
    [SerializeField] bool mEncoding = true;

    bool mProcessing;

    // NGUI's inline markup: colours [rrggbb]/[rrggbbaa]/[-], styles [b][i][u][s][sub][sup][c], links [url=..]
    static readonly Regex Markup = new Regex(
        @"\[(?:[0-9A-Fa-f]{6}|[0-9A-Fa-f]{8}|-|/?[bius]|/?sub|/?sup|/?c|url=[^\]]*|/url)\]",
        RegexOptions.CultureInvariant);

    public string text
    {
        get { return mText; }
        set
        {
            if (value == null) value = "";
            if (mText != value)
            {
                mText = value;
                MarkAsChanged();
                ProcessText();
            }
        }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set { value = Math.Max(0, value); if (mFontSize != value) { mFontSize = value; MarkAsChanged(); ProcessText(); } }
    }

    public int spacingX
    {
        get { return mSpacingX; }
        set { if (mSpacingX != value) { mSpacingX = value; MarkAsChanged(); ProcessText(); } }
    }

    public int spacingY
    {
        get { return mSpacingY; }
        set { if (mSpacingY != value) { mSpacingY = value; MarkAsChanged(); ProcessText(); } }
    }

    public Overflow overflowMethod
    {
        get { return mOverflow; }
        set { if (mOverflow != value) { mOverflow = value; MarkAsChanged(); ProcessText(); } }
    }

    public Color effectColor
    {
        get { return mEffectColor; }
        set { if (mEffectColor != value) { mEffectColor = value; MarkAsChanged(); } }
    }

    /// <summary>The text without NGUI's markup tags (what would be drawn).</summary>
    public string processedText { get { return mEncoding ? Markup.Replace(mText, "") : mText; } }

    /// <summary>Estimated size of the drawn text: half-width characters are half the font size wide, others the full size.</summary>
    public Vector2 printedSize
    {
        get { return Measure(mOverflow == Overflow.ResizeFreely ? 0 : width); }
    }

    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        ProcessText();
    }

    protected override void OnResize()
    {
        if (mOverflow == Overflow.ResizeHeight) ProcessText();
    }

    /// <summary>Resizes the widget to the text as its overflow method asks.</summary>
    void ProcessText()
    {
        if (mProcessing) return;
        mProcessing = true;
        try
        {
            // Only the two resize modes act here. NGUI's ShrinkContent also shrinks the printed
            // text to fit the widget, and its ClampContent cuts off what does not fit; this stub
            // does neither.
            if (mOverflow == Overflow.ResizeFreely)
            {
                Vector2 size = Measure(0);
                width = Mathf.CeilToInt(size.x);
                height = Mathf.CeilToInt(size.y);
            }
            else if (mOverflow == Overflow.ResizeHeight)
            {
                height = Mathf.CeilToInt(Measure(width).y);
            }
        }
        finally
        {
            mProcessing = false;
        }
    }

    float CharWidth(char c)
    {
        bool narrow = c < 0x1100 || (c >= 0xFF61 && c <= 0xFF9F);
        return (narrow ? mFontSize * 0.5f : mFontSize) + mSpacingX;
    }

    /// <summary>Measures the text, wrapping lines longer than wrapWidth (0: no wrapping).</summary>
    Vector2 Measure(int wrapWidth)
    {
        string s = processedText;
        if (s.Length == 0) return new Vector2(0f, 0f);

        float maxWidth = 0f;
        int lines = 0;
        foreach (string raw in s.Replace("\r\n", "\n").Split('\n'))
        {
            float lineWidth = 0f;
            lines++;
            foreach (char c in raw)
            {
                float w = CharWidth(c);
                if (wrapWidth > 0 && lineWidth > 0f && lineWidth + w - mSpacingX > wrapWidth)
                {
                    maxWidth = Math.Max(maxWidth, lineWidth - mSpacingX);
                    lines++;
                    lineWidth = 0f;
                }
                lineWidth += w;
            }
            maxWidth = Math.Max(maxWidth, lineWidth > 0f ? lineWidth - mSpacingX : 0f);
        }
        float h = lines * mFontSize + (lines - 1) * mSpacingY;
        return new Vector2(maxWidth, h);
    }
}

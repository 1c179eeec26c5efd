/*
 * Wraps a TextMesh with an optional drop-shadow copy, a character limit and word wrapping to a
 * width. In the editor, Update creates or removes a child TextMesh named DropShadow to match
 * HasDropShadow; Init only looks that child up. Setting Text truncates the value, turns the
 * two-character backslash-n sequence into line breaks, wraps it to Width and copies the result to
 * the shadow. Wrapping measures each character with one shared off-screen TextMesh that is
 * configured like the target.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
[ExecuteInEditMode]
public class TextCtrl : MonoBehaviour
{
    public Color DropShadowColor = new Vector4( 0, 0, 0, 0.5f );
    public bool HasDropShadow = false;
    /// <summary>
    /// A MaxChar of -1 or 0 disables truncation, and a Width of 0 disables wrapping. Width is
    /// compared with renderer bounds, so it is in world units.
    /// </summary>
    public int MaxChar = -1;
    public float Width = 0f;

    public bool ReplaceFont = true;
    public float DropshadowGap = 0.03f;

    //Private Ref
    private TextMesh mainText;
    private TextMesh dropShadow;

    //Private
    private float fontSizeMultiplier = 1f;
    private float baseCharSize = -1f;

    private void Init()
    {
        mainText = GetComponent<TextMesh>();

        Transform t = transform.FindChild("DropShadow");
        dropShadow = t ? t.GetComponent<TextMesh>() : null;

        // A negative value marks the base size as unread. Repeated Init calls therefore keep the
        // first characterSize, and scaling never compounds.
        if (baseCharSize < 0) baseCharSize = mainText.characterSize;
    }

    void Start()
    {
        Init();

        UpdateFontType();
    }

    void Update()
    {
        // Runs only in edit mode, so the shadow child is created while authoring and saved with
        // the object.
        if (!Application.isPlaying)
        {
            if (HasDropShadow && !dropShadow)
            {
                // Instantiating the TextMesh clones its whole GameObject, including this TextCtrl.
                // That copy is destroyed below so the shadow does not spawn a shadow of its own.
                dropShadow = GameObject.Instantiate(mainText, mainText.transform.position, Quaternion.identity) as TextMesh;
                dropShadow.name = "DropShadow";
                dropShadow.transform.parent = mainText.transform;
                // Shifts the shadow right and down by DropshadowGap and slightly along z, in the
                // clone's own space.
                dropShadow.transform.Translate(DropshadowGap, -DropshadowGap, 0.03f);
                dropShadow.transform.localScale = Vector3.one;
                dropShadow.color = DropShadowColor;

                TextCtrl tc = dropShadow.transform.GetComponent<TextCtrl>();
                DestroyImmediate(tc);
            }
            else if (!HasDropShadow && dropShadow)
            {
                DestroyImmediate(dropShadow.gameObject);
            }
        }
    }

    public void UpdateFontType()
    {
        Init();

        mainText.characterSize = baseCharSize * fontSizeMultiplier;
        if (dropShadow) dropShadow.characterSize = baseCharSize * fontSizeMultiplier;
    }

    public void SetFontSize(float fontSize)
    {
    }

    public void SetColor(Color mainColor)
    {
        mainText.color = mainColor;
    }

    public void SetDropShadowColor(Color dsColor)
    {
        if (dropShadow != null)
        {
            dropShadow.color = dsColor;
        }
    }


    public string Text
    {
        get { return mainText.text; }
        set
        {
            // Lets Text be set before Start has run Init.
            if (!mainText) Init();

            if (MaxChar > 0 && value.Length > MaxChar)
                value = value.Substring(0, MaxChar);

            // This runs after truncation, so MaxChar counts each backslash-n escape as two
            // characters.
            value = value.Replace("\\n", "\n");
            mainText.text = value;

            if (Width > 0)
                FitToWidth(Width);

            if (dropShadow) dropShadow.text = mainText.text;
        }
    }

    public void FitToWidth(float wantedWidth)
    {
        string initText = mainText.text;
        mainText.text = string.Empty;
        string[] paras = initText.Split('\n');
        string finalText = string.Empty;

        for (int i = 0; i < paras.Length; i++)
        {
            // Each paragraph is wrapped on its own, so existing line breaks are kept.
            finalText += wrapLine (paras [i], wantedWidth, mainText);
            if (i + 1 < paras.Length) finalText += "\n";
        }

        mainText.text = finalText;
    }

    static TextMesh checker;
    private static string wrapLine(string s, float w, TextMesh target)
    {
        if (!checker)
        {
            // Created once and parked far off screen. Because it is static, all instances share
            // it, and each call reconfigures its font and size first.
            checker = new GameObject("TextChecker") {transform={position = Vector3.one * -1000}}.AddComponent<TextMesh>();
            checker.transform.localScale = Vector3.one;
        }
        checker.font = target.font;
        checker.characterSize = target.characterSize;
        checker.fontSize = target.fontSize;

        // A zero width or an empty line is returned unchanged.
        if (w == 0 || s.Length <= 0) return s;

        char[] c = s.ToCharArray();
        float cw = 0;
        float ww = 0;
        float tw = 0;
        string thisword = string.Empty;
        string final = string.Empty;

        // Per-call cache of each character's rendered width.
        Dictionary<char, float> fontSizeCache = new Dictionary<char, float>();

        char t;
        for (int i = 0; i < c.Length; i++)
        {
            t = c[i];
            if (fontSizeCache.ContainsKey(t)) cw = fontSizeCache[t];
            else
            {
                checker.text = string.Empty + t;
                cw = checker.renderer.bounds.size.x;
                fontSizeCache.Add(t, cw);
            }

            // A word ends at a space or at the final character. The space that ends one word is
            // added to the start of the next, so each later word's width includes its leading
            // space.
            if (t == ' ' || i == c.Length - 1)
            {
                if (t != ' ')
                {
                    thisword += t.ToString();
                    ww += cw;
                }

                // Example with every width 1, w 3 and the text "ab cd": "ab" fits and tw becomes
                // 2. " cd" has width 3, and 2 + 3 is not below 3, so its space becomes a line
                // break, giving "ab" and "cd" on two lines with tw 3.
                if (tw + ww < w)
                {
                    tw += ww;
                    final += thisword;
                }
                else
                {
                    // The new line starts with this word's width. A first word wider than w has no
                    // space to replace, so it is never split.
                    tw = ww;
                    final += thisword.Replace(" ", "\n");
                }

                thisword = string.Empty;
                ww = 0;
            }

            thisword += t.ToString();
            ww += cw;
        }

        return final;
    }
}

// Stand-in for the text-mesh library (TMPro): text components that keep their text, colour and
// visible-character count, run their text preprocessor, and count the characters left once
// rich-text tags are taken out; an input field that keeps its text.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public interface ITextPreprocessor
    {
        string PreprocessText(string text);
    }

    public class TMP_TextInfo
    {
        public int characterCount;
    }

    public abstract class TMP_Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
        public int maxVisibleCharacters = 99999;
        public ITextPreprocessor textPreprocessor { get; set; }

        /// <summary>The text as shown: preprocessed, without rich-text tags.</summary>
        public string GetParsedText()
        {
            string shown = textPreprocessor != null ? textPreprocessor.PreprocessText(text) : text;
            return Regex.Replace(shown, "<[^>]*>", "");
        }

        public TMP_TextInfo textInfo => new TMP_TextInfo { characterCount = GetParsedText().Length };
    }

    public sealed class TextMeshPro : TMP_Text { }
    public sealed class TextMeshProUGUI : TMP_Text { }

    public sealed class TMP_InputField : Selectable
    {
        public string text = "";
    }
}

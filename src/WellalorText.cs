/*
 * TextMeshPro preprocessor that fills dialogue variables through DialogueManager when one exists,
 * then removes <shake> tags so they are not rendered.
 */
using UnityEngine;
using TMPro;

public class WellalorText : ITextPreprocessor
{
    public string PreprocessText(string text)
    {
        if (MonoSingleton<DialogueManager>.Instance)
        {
            text = MonoSingleton<DialogueManager>.Instance.FillDialogueVariables(text);
        }
        text = text.Replace("<shake>", "");
        text = text.Replace("</shake>", "");
        return text;
    }
}

/*
 * Shows one dialogue sentence at a time in a speech box placed over its speaker. DisplaySentence
 * starts a coroutine that finds the {event} tags, displays the text without them, then reveals it
 * character by character and pauses at each tag to run that tag's event. Pressing "submit" ends
 * the reveal early. The box then stays open until the player is farther from the dialogue manager
 * than maxDialogueDistance, and finally scales away. Show and Hide share the scale tween and the
 * visible flag.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BasicTextDisplay : MonoSingleton<BasicTextDisplay>
{
    public float timePerCharacter = 0.05f;
    public TextSizeFitter textSizeFitter;
    public TMPro.TextMeshProUGUI tm;
    public bool visible = false;
    DialogueRole[] currentDialogueRoles;

    [SerializeField]
    WorldToCanvasPosSetter positionSetter;

    public bool DisplayingText => displaying;
    public class TextEvent
    {
        public string text = "";
        public int index = 0;
        public TextEvent(string text, int index)
        {
            this.text = text;
            this.index = index;
        }
    }

    public void Show()
    {
        visible = true;
        transform.DOKill();
        transform.DOScale(new Vector3(1, 1, 1), 0.2f);
    }

    public void Hide()
    {
        tm.text = "";
        visible = false;
        transform.DOKill();
        transform.DOScale(new Vector3(0, 0, 0), 0.2f);
    }

    void Start()
    {
        Hide();
        tm.textPreprocessor = new WellalorText();
    }

    bool displaying = false;

    public Coroutine DisplaySentence(Sentence sentence, DialogueRole dialogueRole)
    {
        return StartCoroutine(DisplaySentenceRoutineWithEvents(sentence, dialogueRole));
    }

    IEnumerator DisplaySentenceRoutineWithEvents(Sentence sentence, DialogueRole dialogueRole)
    {
        // Tag positions are found in the preprocessed text with rich-text tags removed, so they
        // count visible characters rather than raw markup.
        string noRich = Regex.Replace(tm.textPreprocessor.PreprocessText(sentence.text), "<[\\s\\S]*?>", "");
        var eventsMatch = Regex.Matches(noRich, "{[\\s\\S]*?}");
        List<TextEvent> events = new List<TextEvent>();
        for (int i = 0; i < eventsMatch.Count; i++)
        {
            var newEvent = new TextEvent(eventsMatch[i].Value, eventsMatch[i].Index);
            events.Add(newEvent);
        }
        // Each tag's index is moved left by the total length of the tags before it, because the
        // displayed text has none of them. For "Hi{pause}yo{shake}", {pause} is at 2 and {shake}
        // at 11, and the shift moves {shake} to 11-7 = 4.
        int acumLenght = 0;
        for (int i = 0; i < events.Count; i++)
        {
            events[i].index -= (acumLenght);
            acumLenght += events[i].text.Length;
        }

        positionSetter.SetPosition(dialogueRole.transform.position);

        Show();
        // Only the braces tags are removed here; the preprocessor set in Start runs when the text
        // is rendered.
        var sentenceText = Regex.Replace(sentence.text, "{[\\s\\S]*?}", "");
        tm.text = sentenceText;
        tm.maxVisibleCharacters = 0;

        // This wait matches the 0.2-second scale-in tween started by Show.
        yield return new WaitForSeconds(0.2f);
        tm.color = dialogueRole.characterProfile.TextColor;

        displaying = true;
 

        float charIndex = 0;
        while (charIndex < tm.textInfo.characterCount)
        {
            // charIndex grows by elapsed time divided by timePerCharacter, and the fraction
            // carries over between frames. At 0.05 this reveals 20 characters per second.
            charIndex += Time.deltaTime / timePerCharacter;
            tm.maxVisibleCharacters = (int)charIndex;
            // Matching uses the whole part of charIndex, so an event fires only on a frame where
            // that value equals its index.
            TextEvent possibleEvent = events.Find((TextEvent x) => x.index == (int)charIndex);
            if(possibleEvent != null)
            {
                yield return StartCoroutine(EvaluateTextEvent(possibleEvent));
                // Jumping to the next whole character stops the same event from matching again on
                // the next frame.
                charIndex = (int)charIndex + 1;
            }
            if (GlobalInputs.GetAction("submit").triggered)
            {
                break;
            }
            yield return null;
        }

        // Whether the reveal finished or was skipped, all characters are shown.
        tm.maxVisibleCharacters = tm.textInfo.characterCount;
        displaying = false;
        yield return null;


        yield return new WaitUntil(() => MonoSingleton<DialogueManager>.Instance.DistanceToPlayer() > MonoSingleton<DialogueManager>.Instance.maxDialogueDistance);
        
        tm.maxVisibleCharacters = 0;

        yield return null;

        Hide();
    }

    /// <summary>
    /// The event name is the tag without braces, cut at any '=', so "{pause=2}" becomes "pause".
    /// "pause" waits for submit and then 0.2 seconds, "shake" only logs, and any other name just
    /// yields one frame.
    /// </summary>
    IEnumerator EvaluateTextEvent(TextEvent textEvent)
    {
        string eventType = textEvent.text.Replace("{", "");
        eventType = eventType.Replace("}", "");

        if (eventType.Contains("="))
        {
            eventType = eventType.Split('=')[0];
        }

        switch (eventType)
        {
            case "pause":
                yield return new WaitUntil(() => GlobalInputs.GetAction("submit").triggered);
                yield return new WaitForSeconds(0.2f);
                yield return null;
                break;
            case "shake":
                Debug.Log("Screen shake");
                break;
        }

        yield return null;
    }

}

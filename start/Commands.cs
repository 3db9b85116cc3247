// Typed commands turned into device input, clicks and frames, as the start reads them.
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Host
{
    public static class Commands
    {
        /// <summary>Runs one command line; returns what it prints.</summary>
        public static string Execute(string line)
        {
            var words = line.Trim().Split(' ', 3, System.StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return "";
            string arg = words.Length > 1 ? words[1] : "";
            float Seconds(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
            switch (words[0])
            {
                case "look":
                    return Screen.Look();
                case "wait":
                    EngineHost.RunFrames(Seconds(1));
                    return "";
                case "press":
                case "release":
                    InputSystem.SetKey(arg, words[0] == "press");
                    EngineHost.RunFrame();
                    return "";
                case "tap":
                case "hold":
                    InputSystem.SetKey(arg, true);
                    if (words[0] == "tap") EngineHost.RunFrame(); else EngineHost.RunFrames(Seconds(2));
                    InputSystem.SetKey(arg, false);
                    EngineHost.RunFrame();
                    return "";
                case "click":
                    var button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == arg && b.enabled && b.interactable);
                    if (button == null) return $"no button {arg} on the screen\n";
                    button.onClick.Invoke();
                    EngineHost.RunFrame();
                    return "";
                case "type":
                    var field = Object.FindObjectsOfType<TMP_InputField>().FirstOrDefault(f => f.name == arg && f.interactable);
                    if (field == null) return $"no input field {arg} on the screen\n";
                    field.text = words.Length > 2 ? words[2] : "";
                    return "";
                default:
                    return $"unknown command: {words[0]} (click, type, press, release, hold, tap, wait, look, quit)\n";
            }
        }
    }
}

// What the screen shows, printed as text for `look`: the host reads the state the renderer would draw.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Cinemachine;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static class Screen
    {
        static int heard;

        static T Find<T>() where T : Object => Object.FindObjectsOfType<T>().FirstOrDefault();
        static object Field(object o, string name) =>
            o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        static string Alpha(CanvasGroup g) => g.alpha > 0.5f ? "shown" : "hidden";

        public static string Look()
        {
            var s = new StringBuilder();
            int scene = SceneManager.GetActiveScene().buildIndex;
            s.AppendLine($"scene {scene} ({(scene == 0 ? "main menu" : "town")}), room {PhotonNetwork.CurrentRoom?.Name ?? "none"}, cursor {(Cursor.visible ? "shown" : "hidden")}");
            if (scene == 0) Menu(s); else Town(s);
            var sounds = AudioSource.History.Skip(heard).Select(c => c ? c.name : "nothing").ToArray();
            heard = AudioSource.History.Count;
            s.AppendLine("sounds: " + (sounds.Length == 0 ? "none" : string.Join(", ", sounds)));
            return s.ToString();
        }

        static void Menu(StringBuilder s)
        {
            foreach (var popup in Object.FindObjectsOfType<global::Menu>())
            {
                s.Append("popup " + popup.name);
                var warning = popup.transform.Find("TownNameTooShort");
                if (warning) s.Append($": town name \"{popup.GetComponentInChildren<TMP_InputField>().text}\"{(warning.gameObject.activeSelf ? ", warning: the town name is too short" : "")}");
                s.AppendLine();
            }
            s.AppendLine("buttons: " + string.Join(", ", Object.FindObjectsOfType<Button>().Select(b => b.name)));
        }

        static void Town(StringBuilder s)
        {
            var banner = Find<BannerNameManager>();
            if (banner) s.AppendLine("banner: " + banner.bannerText.text);
            var player = Singleton<CharactersSystem>.Instance.LocalPlayer;
            if (player)
            {
                var skeleton = player.GetComponentInChildren<Spine.Unity.SkeletonMecanim>();
                s.AppendLine($"player at {player.transform.position}, skin {skeleton.skeleton.Skin.Name}{(skeleton.transform.localScale.x < 0 ? " (flipped)" : "")}, " +
                             $"blocked: {player.blockingFlag}");
                var nearby = Object.FindObjectsOfType<Interactable>()
                    .Where(i => Vector3.Distance(i.transform.position, player.transform.position) < 4)
                    .Select(i => i.name + (i.selectedToInteract ? " (selected, e interacts)" : "") +
                                 (i.InteractionHoldPercentage > 0 ? $" (held {i.InteractionHoldPercentage:P0})" : ""));
                s.AppendLine("nearby: " + string.Join(", ", nearby.DefaultIfEmpty("nothing")));
                var places = Object.FindObjectsOfType<Interactable>().Select(i => i.transform).Append(Find<TimerStartTrigger>().transform)
                    .Select(t => $"{t.name} {t.position}");
                s.AppendLine("places: " + string.Join(", ", places));
            }
            var brain = Find<CinemachineBrain>();
            if (brain && brain.ActiveVirtualCamera != null)
            {
                var vcam = (CinemachineVirtualCamera)brain.ActiveVirtualCamera;
                s.AppendLine($"camera: {vcam.name}, fov {vcam.m_Lens.FieldOfView:F0}, shake {vcam.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain:F2}");
            }
            Fishing(s);
            var slots = Object.FindObjectsOfType<FishItemDisplay>().Select(d =>
            {
                var amount = d.GetComponentInChildren<TextMeshProUGUI>().text;
                var icon = d.transform.Find("Icon").GetComponent<Image>();
                return d.name + " " + (icon.enabled && icon.sprite ? $"{icon.sprite.name} x{amount}" : "empty");
            });
            s.AppendLine("inventory: " + string.Join(", ", slots));
            var text = Find<BasicTextDisplay>();
            if (text && text.visible)
            {
                string shown = text.tm.GetParsedText();
                s.AppendLine($"dialogue: \"{shown.Substring(0, System.Math.Min(text.tm.maxVisibleCharacters, shown.Length))}\"");
            }
            var cauldron = CauldronManager.Instance;
            if (cauldron)
                s.AppendLine($"cauldron: level {(float)Field(cauldron, "liquidLevel"):F2}, spoon {cauldron.spoonSpeed:F0}, " +
                             $"{(cauldron.CauldronActive ? "active, " : "")}flavour colour {Shader.GetGlobalColor("_GlobalFlavourColor")}, " +
                             $"score {ScoreManager.Instance.Score}");
            var day = Find<DayCycleManager>();
            if (day)
                s.AppendLine($"day: {(day.startedTimer ? "running" : "waiting")}, cycle {Shader.GetGlobalFloat("_DayCycle"):F2}, " +
                             $"slider {day.dayProgressUI.value:F2}, timer {day.realTimer:F1} s, sun {day.sun.color}");
            var screen = ScoreDisplayManager.Instance ? (GameObject)Field(ScoreDisplayManager.Instance, "scoreScreen") : null;
            if (screen && screen.activeSelf)
            {
                var entries = screen.transform.Find("Entries");
                var fishes = Enumerable.Range(0, entries.childCount).Select(i => entries.GetChild(i))
                    .Select(e => e.GetComponent<Image>().sprite.name + (e.Find("bonus").gameObject.activeSelf ? " (wanted)" : ""));
                s.AppendLine($"score screen: {string.Join(", ", fishes)}; score {screen.transform.Find("Score").GetComponent<TextMeshProUGUI>().text} (button Leave)");
            }
            foreach (var animal in Object.FindObjectsOfType<WildAnimal>())
                s.AppendLine($"{animal.name} at {animal.transform.position}{(animal.alertIcon.activeSelf ? " (alert!)" : "")}" +
                             (animal.heldFishPivot.activeSelf ? $" holding {animal.heldFish?.FishName}" : ""));
            foreach (var pickable in Object.FindObjectsOfType<FishPickable>())
                s.AppendLine($"a {pickable.fishData?.FishName} lies at {pickable.transform.position}");
        }

        static void Fishing(StringBuilder s)
        {
            var ui = FishingUI.Instance;
            if (!ui || ui.GetComponent<CanvasGroup>().alpha < 0.5f) return;
            var groups = ui.GetComponentsInChildren<CanvasGroup>().Where(g => g.gameObject != ui.gameObject).ToDictionary(g => g.name);
            s.Append($"fishing: throw bar {Alpha(groups["Throw"])} ({ui.FillThrow.fillAmount:P0})");
            s.Append($", bite circle {Alpha(groups["QuickTime"])} ({((Image)Field(ui, "circle")).fillAmount:P0})");
            s.Append($", reel bar {Alpha(groups["Reel"])} ({ui.FillReel.fillAmount:P0}");
            if (groups["Reel"].alpha > 0.5f) s.Append(ui.FishInsideGreen() ? ", fish in the green" : ", fish outside the green");
            s.AppendLine(")");
        }
    }
}

// Scene 0, the main menu, as the host's builder lays it out.
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static class MenuScene
    {
        public static void Build()
        {
            Add<NetworkManager>(Go("NetworkManager"));
            var camera = Add<Camera>(Go("Main Camera"));
            camera.tag = "MainCamera";
            Add<MenuDaytimeOutlineFix>(Go("MenuDaytimeOutlineFix"));

            var canvas = Go("Canvas", ui: true);
            Popup<SoloPlayPopup>(canvas, "SoloPlayPopup", "Solo");
            Popup<OnlinePlayPopup>(canvas, "OnlinePlayPopup", "Online");
            var exit = Go("SureExitPopup", canvas.transform, ui: true);
            Add<SureExitPopup>(exit, ("m_yesButton", Child<Button>(exit, "Yes", ui: true)), ("m_noButton", Child<Button>(exit, "No", ui: true)));
            Opener(canvas, "Exit", exit);
        }

        static void Popup<T>(GameObject canvas, string name, string opener) where T : Menu
        {
            var popup = Go(name, canvas.transform, ui: true);
            var warning = Go("TownNameTooShort", popup.transform, ui: true);
            Add<T>(popup, ("m_passwordInput", Child<TMP_InputField>(popup, "TownName", ui: true)), ("m_passwordTooShort", warning),
                ("m_playButton", Child<Button>(popup, "Play", ui: true)), ("m_backButton", Child<Button>(popup, "Back", ui: true)));
            Opener(canvas, opener, popup);
        }

        // The menu button's persistent listener shows its popup.
        static void Opener(GameObject canvas, string name, GameObject popup)
        {
            popup.SetActive(false);
            Child<Button>(canvas, name, ui: true).onClick.AddListener(() => popup.SetActive(true));
        }
    }
}

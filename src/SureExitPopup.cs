/*
 * Quit-confirmation popup: yes closes the application, no runs the back handler inherited from
 * Menu. Its listeners are added and removed together with the base menu's.
 */
using UnityEngine;
using UnityEngine.UI;

public class SureExitPopup : Menu
{
    [SerializeField] protected Button m_yesButton;
    [SerializeField] protected Button m_noButton;

    public override void SubscribeToEvents()
    {
        base.SubscribeToEvents();
        m_yesButton.onClick.AddListener(OnYesButtonClick);
        m_noButton.onClick.AddListener(OnBackButtonClick);
    }

    public override void UnSubscribeToEvents()
    {
        base.UnSubscribeToEvents();

        m_yesButton.onClick.RemoveListener(OnYesButtonClick);
        m_noButton.onClick.RemoveListener(OnBackButtonClick);
    }
    private void OnYesButtonClick()
    {
        // In the Unity editor this call is ignored, so quitting is seen only in a built player.
        Application.Quit();
    }
}

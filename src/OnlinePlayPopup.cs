/*
 * Popup menu that reads a password, checks only its length, and asks NetworkManager to join a
 * two-player private room keyed by it. While the join is pending, its button listeners are removed
 * and the input is locked. They are restored when the second callback passed to JoinPrivateRoom
 * runs.
 */
using DG.Tweening;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class OnlinePlayPopup : Menu
{
    [SerializeField] 
    protected TMPro.TMP_InputField m_passwordInput;
    
    [SerializeField] 
    protected GameObject m_passwordTooShort;
    
    [SerializeField] 
    protected Button m_playButton;
    
    [SerializeField] 
    protected Button m_backButton;
    
    private const int MIN_PASSWORD_SIZE = 6;

    public override void SubscribeToEvents()
    {
        base.SubscribeToEvents();
        m_playButton.onClick.AddListener(OnPlayButtonClick);
        m_backButton.onClick.AddListener(OnBackButtonClick);
        // The input's interactable state follows the listeners, so the field is locked whenever
        // the buttons are detached.
        m_passwordInput.interactable = true;
    }

    public override void UnSubscribeToEvents()
    {
        base.UnSubscribeToEvents();
        m_playButton.onClick.RemoveListener(OnPlayButtonClick);
        m_backButton.onClick.RemoveListener(OnBackButtonClick);
        m_passwordInput.interactable = false;
    }

    private void OnPlayButtonClick()
    {
        if (IsValidPassword() == false)
        {
            m_passwordTooShort.SetActive(true);
            return;
        }
            
        // Detaching first stops repeated clicks from starting another join while one is in
        // progress.
        UnSubscribeToEvents();
        
        string password = m_passwordInput.text;
        NetworkManager.Instance.JoinPrivateRoom(password, 2, () =>
        {
            // Only the master client calls LoadLevel, so scene index 1 is loaded from one client
            // rather than from every client that joins.
            if (PhotonNetwork.IsMasterClient)
            {
                PhotonNetwork.LoadLevel(1);
            }
        }, () =>
        {
            SubscribeToEvents();
        });
    }

    public override void PreShow()
    {
        base.PreShow();
        
        // Clears the previous attempt's warning and text each time the popup is about to show.
        m_passwordTooShort.SetActive(false);
        m_passwordInput.text = string.Empty;
    }

    private bool IsValidPassword()
    {
        // Example: "abcde" (5 characters) fails and "abcdef" (6) passes. The characters themselves
        // are never checked.
        if (m_passwordInput.text.Length < MIN_PASSWORD_SIZE)
        {
            return false;
        }

        return true;
    }
}

/*
 * Drives the menu through solo and online play, a failed online join, quitting and the return from
 * the town. Each case is checked through the popups, the active scene index and the network state.
 */
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
    [Fact]
    public void SoloPlayNeedsSixLettersThenLoadsTheTownOffline()
    {
        Play.Scene(0);
        // "Hops" has four letters, fewer than six, so the warning shows and scene 0 stays loaded.
        Play.Do("click Solo", "type TownName Hops", "click Play");
        Assert.True(Play.Go("TownNameTooShort").activeSelf);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);

        // Back closes the popup, and reopening it clears both the warning and the typed name.
        Play.Do("click Back");
        Assert.False(Play.Go("SoloPlayPopup").activeSelf);
        Play.Do("click Solo");
        Assert.False(Play.Go("TownNameTooShort").activeSelf);
        Assert.Equal("", Play.Find<TMP_InputField>("TownName").text);

        Play.Do("type TownName Hopsville", "click Play", "wait 0.1");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.True(PhotonNetwork.OfflineMode);
        // The banner shows the town name in upper case.
        Assert.Equal("HOPSVILLE", Play.Find<BannerNameManager>().bannerText.text);
    }

    [Fact]
    public void OnlinePlayConnectsAsGuestAndJoinsARoomForTwo()
    {
        Play.Scene(0);
        // With no nickname set the player joins as guest; the room takes the town's name, holds
        // two players and is hidden.
        PhotonNetwork.NickName = null;
        Play.Do("click Online", "type TownName Hopsville", "click Play", "wait 0.1");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        var room = PhotonNetwork.CurrentRoom;
        Assert.Equal(("guest", "Hopsville", 2), (PhotonNetwork.NickName, room.Name, room.MaxPlayers));
        Assert.False(PhotonNetwork.OfflineMode || room.IsVisible);
        Assert.NotNull(Play.Player);
    }

    [Fact]
    public void FailedOnlineJoinMakesThePopupUsableAgain()
    {
        Play.Scene(0);
        // Already being in an offline room makes the online join fail, so the menu stays; Play.Do
        // returning no output for the typing command is taken to mean the field accepts text
        // again.
        NetworkManager.Instance.JoinOfflineRoom("Elsewhere", null, null);
        Play.Do("click Online", "type TownName Hopsville", "click Play", "wait 0.1");
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal("", Play.Do("type TownName Brewton"));
        Play.Do("click Back");
        Assert.False(Play.Go("OnlinePlayPopup").activeSelf);
    }

    [Fact]
    public void ExitAsksFirstThenQuits()
    {
        Play.Scene(0);
        // No closes the confirmation without quitting; only Yes requests a quit.
        Play.Do("click Exit", "click No");
        Assert.False(Play.Go("SureExitPopup").activeSelf || EngineHost.QuitRequested);
        Play.Do("click Exit", "click Yes");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void MenuResetsTheDayCycleLeftByTheTown()
    {
        Play.Scene(0);
        Play.Do("click Solo", "type TownName Hopsville", "click Play", "wait 0.1");
        // Standing at z -10 for 2 s starts the day cycle, and leaving the room returns to the menu
        // with _DayCycle back at 0.
        Play.Stand(new Vector3(0, 0, -10));
        Play.Do("wait 2");
        Assert.True(Shader.GetGlobalFloat("_DayCycle") > 0);
        NetworkManager.Instance.LeaveRoom();
        Play.Do("wait 0.1");
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(0, Shader.GetGlobalFloat("_DayCycle"));
    }
}

using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
    [Fact]
    public void SoloPlayNeedsSixLettersThenLoadsTheTownOffline()
    {
        Play.Scene(0);
        Play.Do("click Solo", "type TownName Hops", "click Play");
        Assert.True(Play.Go("TownNameTooShort").activeSelf);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);

        Play.Do("type TownName Hopsville", "click Play", "wait 0.1");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.True(PhotonNetwork.OfflineMode);
        Assert.Equal("HOPSVILLE", Play.Find<BannerNameManager>().bannerText.text);
    }
}

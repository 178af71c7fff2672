using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    static string Title() => PointSystem.instance.winningCanvasPrefab.GetComponentInChildren<Text>().text;

    [Fact]
    public void TheDefaultRunBlowsBothGoodCubesIntoTheZoneAndWinsMetaDataKeptInThePrefsFile()
    {
        Play.Level();
        Assert.Equal("DATA: 0/2", PointSystem.instance.scoreText.text);
        Play.Beacon();
        Play.Do("select SmallBomb", Play.At(Level.BombSpot), "key B", "wait 3");
        Assert.Equal("DATA: 2/2", PointSystem.instance.scoreText.text);
        Assert.Equal("COMPLETED", Title());
        PlayerPrefs.Reload();
        Assert.Equal(35, PlayerPrefs.GetInt("MetaData"));
        Assert.Empty(Host.Exceptions);
        Host.Reset();
        PlayerPrefs.Reload();
        Assert.False(PlayerPrefs.HasKey("MetaData"));
    }

    [Fact]
    public void AClickThatMeetsNothingPlacesNothing()
    {
        Play.Level();
        Play.Do("click 0 30 80", "bogus", "wait x");
        Assert.False(GameManager.instance.isBeaconActive);
        Assert.Equal(1, PointSystem.instance.beaconAmount);
        Assert.Null(GameObject.Find("Beacon(Clone)"));
    }

    [Fact]
    public void TheBadCubeInTheZoneFailsTheLevel()
    {
        Play.Level();
        Play.Do("click -11 0 0", "select SmallBomb", "click -5.5 0 0", "key B", "wait 3");
        Assert.Equal(1, PointSystem.instance.redOnGround);
        Assert.True(PointSystem.instance.scoreText.color.g < 0.1f, "the score shows red");
        Assert.False(PointSystem.instance.won);
    }

    [Fact]
    public void ContinueAfterTheWinReachesTheBufferWithTheMediumBombUnlocked()
    {
        Play.Level();
        Play.Beacon();
        Play.Do("select SmallBomb", Play.At(Level.BombSpot), "key B", "wait 3", "button Continue_Button", "wait 0.1");
        Assert.Equal("Buffer", SceneManager.GetActiveScene().name);
        Assert.Equal(1, PlayerPrefs.GetInt("mediumBomb"));
        Assert.True(ToolManager.instance.mediumBomb);
        Assert.Equal(3, PlayerPrefs.GetInt("FarthestLevel"));
    }
}

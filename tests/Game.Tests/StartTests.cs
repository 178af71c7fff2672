/*
 * Checks a whole default run and that stray input places nothing. The scene loads, the beacon is
 * placed, and one bomb at BombSpot scores both good cubes; PlayerPrefs.Reload then reads back what
 * was stored, so MetaData is checked after saving and again after Host.Reset.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    /// <summary>
    /// Reads the title from the winning canvas prefab rather than from a spawned instance.
    /// </summary>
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
        // The reloaded file holds a MetaData of 35 for this run.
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
        // A click on a far point, an unknown command and a wait with a non-number argument
        // together leave no beacon placed and the count at 1.
        Play.Do("click 0 30 80", "bogus", "wait x");
        Assert.False(GameManager.instance.isBeaconActive);
        Assert.Equal(1, PointSystem.instance.beaconAmount);
        Assert.Null(GameObject.Find("Beacon(Clone)"));
    }
}

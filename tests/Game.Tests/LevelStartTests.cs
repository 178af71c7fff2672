/*
 * Loads a registered level scene and checks that PlayManager creates GameManager and AudioManager
 * from their prefabs only once. The check holds on first load, when a second PlayManager is built
 * into the same scene, and after the scene reloads. After the reload, the same GameManager
 * instance remains and reports the scene index. Parallel runs are disabled because the tests share
 * static state such as GameManager.instance and PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LevelStartTests
{
    /// <summary>
    /// These are static so that BuildLevel, registered as the scene's builder, hands the same
    /// prefabs to each PlayManager it creates.
    /// </summary>
    static GameObject gmPrefab, amPrefab;

    static void BuildLevel()
    {
        var needed = new GameObject("NEEDED IN EACH LEVEL");
        needed.AddComponent<ProgressManager>();
        needed.AddComponent<ToolManager>();
        var pm = new GameObject("PlayManager");
        pm.transform.parent = needed.transform;
        var play = pm.AddComponent<PlayManager>();
        Host.Set(play, "gmPrefab", gmPrefab);
        Host.Set(play, "amPrefab", amPrefab);
        new GameObject("Panel Tools").AddComponent<Animator>();
    }

    [Fact]
    public void PlayManagerMakesTheManagersOnceAcrossAreloadAndASecondPlayManager()
    {
        Host.Reset();
        gmPrefab = Host.Prefab("GameManager");
        gmPrefab.AddComponent<GameManager>();
        amPrefab = Host.Prefab("AudioManager");
        amPrefab.AddComponent<AudioManager>();
        SceneManager.Register(2, "Level", BuildLevel);
        Host.LoadFirstScene(2);
        Host.Frame();
        Assert.Single(Object.FindObjectsOfType<GameManager>());
        Assert.Single(Object.FindObjectsOfType<AudioManager>());
        var gm = GameManager.instance;
        Assert.NotNull(GameManager.instance.toolPanelAnimator);

        Host.Build(BuildLevel);
        Host.Frame();
        Assert.Single(Object.FindObjectsOfType<GameManager>());
        Assert.Single(Object.FindObjectsOfType<AudioManager>());

        SceneManager.LoadScene(2);
        Host.Frame();
        Host.Frame();
        Assert.Single(Object.FindObjectsOfType<GameManager>());
        Assert.Single(Object.FindObjectsOfType<AudioManager>());
        // The reload keeps the first GameManager rather than a new copy.
        Assert.Same(gm, GameManager.instance);
        Assert.Equal(2, GameManager.instance.currentSceneIndex);
        Assert.Empty(Host.Exceptions);
    }
}

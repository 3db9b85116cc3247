// Test helpers: boot the start's own builders, load a scene and drive it with the start's commands.
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
    public static void Scene(int buildIndex, int seed = 1)
    {
        Assets.Boot();
        Random.InitState(seed);
        EngineHost.LoadScene(buildIndex);
        EngineHost.RunFrame();
    }

    public static string Do(params string[] commands) => string.Concat(commands.Select(Commands.Execute));

    public static CharacterManager Player => Singleton<CharactersSystem>.Instance.LocalPlayer;

    public static T Find<T>(string name = null) where T : Object =>
        Object.FindObjectsOfType<T>(true).First(o => name == null || o.name == name);

    public static GameObject Go(string name) => EngineHost.Live.First(g => g.name == name);

    /// <summary>Puts the player on the ground beside a point, as if it had walked there.</summary>
    public static void Stand(Vector3 position)
    {
        Player.transform.position = position;
        EngineHost.RunFrame();
    }

    public static bool Heard(string clip) => AudioSource.History.Any(c => c && c.name == clip);

    public static int Amount(string fish) =>
        Player.GetPlayerInventory().GetInventoryFish(Assets.FishNamed(fish))?.Amount ?? 0;
}

/*
 * Calls game components directly: network serialization between an owner's view and a remote copy,
 * character queries, shader globals, post-process renderers, CSV files, the network manager, room
 * options, fish lookup, ingredient spawning and dialogue contexts. Send writes an owner's state
 * into a writing PhotonStream, and Receive replays those values into another component, so the
 * pair carries one update. Remote copies are made by giving a view owner actor 2. The post-process
 * checks go through Render, which takes the property block back out of the same context's sheet
 * factory.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using Photon.Pun;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

public class PublicCallTests
{
    /// <summary>
    /// Returns the written values in order; a view that does not own its object writes nothing.
    /// </summary>
    static object[] Send(IPunObservable owner)
    {
        var s = new PhotonStream(true, null);
        owner.OnPhotonSerializeView(s, default);
        return s.ToArray();
    }

    static void Receive(IPunObservable other, object[] data) => other.OnPhotonSerializeView(new PhotonStream(false, data), default);

    [Fact]
    public void SecondPlayerBecomesOtherPlayerAndFollowsTheOwnersView()
    {
        Play.Scene(1);
        var players = CharactersSystem.Instance;
        var local = Play.Player;
        Play.Stand(new Vector3(-2, 0, 0));
        // With one player, both nearest and farthest are that player, and the midpoint is its
        // position.
        Assert.Same(local, players.GetNearestCharacter(Vector3.one));
        Assert.Same(local, players.GetFarthestCharacter(Vector3.one));
        Assert.Equal(local.transform.position, players.GetMidPointBetweenCharacters());

        var go = PhotonNetwork.Instantiate("Player", new Vector3(2, 0, 0), Quaternion.identity);
        // Owner actor 2 makes the new view remote, and after a frame it becomes OtherPlayer.
        go.GetComponent<PhotonView>().OwnerActorNr = 2;
        EngineHost.RunFrame();
        var other = go.GetComponent<CharacterManager>();
        Assert.Same(other, players.OtherPlayer);
        // From (1, 0, 0), the other player at (2, 0, 0) is 1 unit away and the local one at (-2,
        // 0, 0) is 3 units away.
        Assert.Same(other, players.GetNearestCharacter(Vector3.right));
        Assert.Same(local, players.GetFarthestCharacter(Vector3.right));
        Assert.Equal((local.transform.position + other.transform.position) * 0.5f, players.GetMidPointBetweenCharacters());

        // w is held only while Send runs, so the moving state and back facing travel in the data;
        // the line flags and target are set by hand.
        Play.Do("press w");
        local.fishingLine.launched = local.fishingLine.tension = true;
        local.fishingLine.Target.position = new Vector3(0, 0, 9);
        var data = Send(local);
        Play.Do("release w");
        Assert.Empty(Send(other));
        Receive(other, data);
        Assert.True(other.fishingLine.launched && other.fishingLine.tension && !other.fishingLine.hooked);
        Assert.Equal(new Vector3(0, 0, 9), other.fishingLine.Target.position);
        // The animator and skin take up the received state only after a frame.
        EngineHost.RunFrame();
        Assert.True(other.GetComponentInChildren<Animator>().GetBool("moving"));
        Assert.Equal("back", other.GetComponentInChildren<SkeletonMecanim>().skeleton.Skin.Name);
    }

    [Fact]
    public void DayAndFoxStateGoFromTheOwnersViewToTheOther()
    {
        Play.Scene(1);
        var day = Play.Find<DayCycleManager>();
        var fox = Play.Find<WildAnimal>();
        // The instantiated copies owned by actor 2 are the receivers; standing 2.5 units from the
        // fox after the timer starts puts the owner's fox into a chase.
        var otherDay = Object.Instantiate(day);
        var otherFox = Object.Instantiate(fox);
        otherDay.photonView.OwnerActorNr = otherFox.photonView.OwnerActorNr = 2;
        day.StartTimer();
        Play.Do("wait 1");
        Play.Stand(fox.transform.position + new Vector3(2.5f, 0, 0));
        Play.Do("wait 0.1");

        Receive(otherDay, Send(day));
        // realTimer below 100 and cycle above 0 show that live values were copied across.
        Assert.True(day.cycle > 0 && day.realTimer < 100);
        Assert.Equal((day.cycle, day.realTimer), (otherDay.cycle, otherDay.realTimer));
        Receive(otherFox, Send(fox));
        // The receiving fox shows the alert and is chasing rather than moving.
        Assert.True(otherFox.alertIcon.activeSelf);
        Assert.False(otherFox.Animator.GetBool("moving"));
        Assert.True(otherFox.Animator.GetBool("chasing"));
    }

    [Fact]
    public void TownSetsItsShaderGlobals()
    {
        Play.Scene(1);
        Assert.Equal(1.5f, Shader.GetGlobalFloat("_OutlineWidth"));
        Assert.Equal(new Color(0.2f, 0.1f, 0.3f), Shader.GetGlobalColor("_ShadowColor"));
        Assert.Equal("paper", Shader.GetGlobalTexture("_PaperTexture").name);
    }

    /// <summary>
    /// Requires exactly one blit with the named shader. The context's factory keeps one sheet per
    /// shader, so looking that shader up returns the block the renderer filled.
    /// </summary>
    static MaterialPropertyBlock Render<T>(PostProcessEffectRenderer<T> renderer, string shader) where T : PostProcessEffectSettings
    {
        var context = new PostProcessRenderContext();
        renderer.Render(context);
        var blit = Assert.Single(context.command.blits);
        Assert.Equal(shader, blit.shader.name);
        return context.propertySheets.Get(blit.shader).properties;
    }

    [Fact]
    public void PostProcessEffectsPassTheirSettingsAndBlitOnce()
    {
        var outline = ScriptableObject.CreateInstance<PRINEREXOutlinePostProcessPPSSettings>();
        var fields = outline.GetType().GetFields();
        // Each public field is cast to FloatParameter and set to its index plus two (2, 3, 4,
        // ...), so every value is distinct and non-zero; each is read back under the field's name.
        for (int i = 0; i < fields.Length; i++) ((FloatParameter)fields[i].GetValue(outline)).value = i + 2;
        var sheet = Render(new PRINEREXOutlinePostProcessPPSRenderer { settings = outline }, "PRINEREXOutlinePostProcess");
        for (int i = 0; i < fields.Length; i++) Assert.Equal(i + 2, sheet.GetFloat(fields[i].Name));

        var painted = ScriptableObject.CreateInstance<PaintedPostProPPSSettings>();
        painted._Color0.value = new Color(1, 0.5f, 0);
        painted._NoiseScale.value = 3;
        sheet = Render(new PaintedPostProPPSRenderer { settings = painted }, "PaintedPostPro");
        Assert.Equal(painted._Color0.value, sheet.GetColor("_Color0"));
        Assert.Equal(3, sheet.GetFloat("_NoiseScale"));
        // Renderers without settings still blit once with their own shader.
        Render(new TestPPVPPSRenderer(), "TestPPV");
        Render(new TransitionPPSRenderer(), "Transition");
    }

    [Fact]
    public void CsvReadsAndWritesSemicolonTablesUnderResources()
    {
        // The CSV helpers resolve Assets/Resources/csv against the working directory, so the test
        // switches to a temporary folder and restores it in finally.
        var home = Directory.GetCurrentDirectory();
        var dir = Directory.CreateTempSubdirectory().FullName;
        try
        {
            Directory.SetCurrentDirectory(dir);
            var csv = Directory.CreateDirectory("Assets/Resources/csv").FullName + "/";
            File.WriteAllText(csv + "fish.csv", "id;name\n1;Barley Bass\n2;Hop Trout");
            var table = CSVReader.ReadCsv("fish");
            // Tables are indexed [column, row]: two columns and three rows including the header,
            // so table[1, 0] is "name" and table[0, 2] is the second row's id. A missing file
            // gives null.
            Assert.Equal((2, 3), (table.GetLength(0), table.GetLength(1)));
            Assert.Equal(("name", "2", "Hop Trout"), (table[1, 0], table[0, 2], table[1, 2]));
            Assert.Null(CSVReader.ReadCsv("missing"));

            // The writer takes the same [column, row] layout, so the columns {a,1} and {b,2}
            // become the rows a;b and 1;2. Writing a name that has no existing file creates
            // nothing.
            CSVWriter.WriteCsv("fish", new[,] { { "a", "1" }, { "b", "2" } });
            Assert.Equal("a;b\n1;2", File.ReadAllText(csv + "fish.csv"));
            CSVWriter.WriteCsv("missing", table);
            Assert.False(File.Exists(csv + "missing.csv"));
        }
        finally
        {
            Directory.SetCurrentDirectory(home);
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void NetworkManagerConnectsJoinsSpawnsAndLeaves()
    {
        Play.Scene(0);
        var net = NetworkManager.Instance;
        int done = 0, failed = 0;
        // An object spawned before connecting has owner 0 and the given position; each TryConnect
        // runs its callback, even when already connected.
        var first = net.SpawnObject<FishPickable>("FishPickable", Vector3.one, Quaternion.identity);
        Assert.Equal((0, Vector3.one), (first.photonView.OwnerActorNr, first.transform.position));
        net.TryConnect(() => done++);
        net.TryConnect(() => done++);
        Assert.True(net.Connected && done == 2);

        // A private join calls success, and objects spawned in that room belong to actor 1; an
        // offline join while still in a room calls only the failure callback.
        net.JoinPrivateRoom("Brewton", 2, () => done++, () => failed++);
        Assert.Equal((3, "Brewton", 2), (done, net.RoomName, PhotonNetwork.CurrentRoom.MaxPlayers));
        Assert.Equal(1, net.SpawnObject<FishPickable>("FishPickable", Vector3.one, Quaternion.identity).photonView.OwnerActorNr);
        net.JoinOfflineRoom("Hopsville", () => done++, () => failed++);
        Assert.Equal((3, 1), (done, failed));

        // Leaving destroys the earlier spawn and leaves a single NetworkManager; an offline room
        // then joins as master with one place.
        net.LeaveRoom();
        Play.Do("wait 0.1");
        Assert.False(first);
        Assert.Same(net, Assert.Single(Object.FindObjectsOfType<NetworkManager>()));
        net.JoinOfflineRoom("Hopsville", () => done++, () => failed++);
        Assert.True(done == 4 && PhotonNetwork.OfflineMode && PhotonNetwork.IsMasterClient);
        Assert.Equal(("Hopsville", 1), (net.RoomName, PhotonNetwork.CurrentRoom.MaxPlayers));
        net.TryDisconnect(() => done++);
        Assert.Equal(5, done);
    }

    [Fact]
    public void RoomOptionsListTheirCustomPropertiesForTheLobby()
    {
        // Lobby keys follow the order of the custom properties; without properties the list is
        // null.
        var options = RoomOptionsProvider.CreateOptions(true, 4, new Dictionary<string, object> { ["town"] = "Hopsville", ["day"] = 2 });
        Assert.True(options.IsVisible && options.IsOpen && options.MaxPlayers == 4);
        Assert.Equal(2, options.CustomRoomProperties["day"]);
        Assert.Equal(new[] { "town", "day" }, options.CustomRoomPropertiesForLobby);
        Assert.Null(RoomOptionsProvider.CreateOptions(false, 1).CustomRoomPropertiesForLobby);
    }

    [Fact]
    public void FishesAreFoundByIdAndIngredientsSpawnNearTheSpawner()
    {
        Play.Scene(1);
        foreach (var fish in Assets.Fishes) Assert.Same(fish, FishDataManager.Instance.GetFish(fish.Id));
        var spawner = new GameObject("Spawner").AddComponent<SpawnIngredient>();
        spawner.transform.position = new Vector3(0, 3, -3);
        spawner.ingredient = Assets.Fishes[1].CauldronIngredient;
        spawner.randomArea = 0.5f;
        // With randomArea 0.5 the ingredient lands within 0.5 of the spawner in x and z, at the
        // same height.
        spawner.Spawn();
        var offset = Assert.Single(Object.FindObjectsOfType<CauldronIngredient>()).transform.position - spawner.transform.position;
        Assert.True(Mathf.Abs(offset.x) <= 0.5f && Mathf.Abs(offset.z) <= 0.5f && offset.y == 0);
    }

    [Fact]
    public void DialogueContextGivesACopyOfItsRolesAndNarrativeCharacterKeepsItsParentsScale()
    {
        Play.Scene(1);
        var context = new GameObject("Tavern").AddComponent<DialogueContext>();
        var roles = Object.FindObjectsOfType<DialogueRole>(true);
        typeof(DialogueContext).GetField("dialogueRoles", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(context, roles.ToList());
        // Overwriting an entry of the returned list leaves the context's own roles unchanged.
        context.GetContextRoles()[0] = null;
        Assert.Equal(roles, context.GetContextRoles());

        var character = new GameObject("Narrator").AddComponent<NarrativeCharacter>().transform;
        character.SetParent(context.transform, false);
        // After a frame, the narrator's local scale equals its parent's (-1, 2, 1).
        context.transform.localScale = new Vector3(-1, 2, 1);
        EngineHost.RunFrame();
        Assert.Equal(context.transform.localScale, character.localScale);
    }
}

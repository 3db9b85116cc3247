/*
 * Drives the town scene through spawning, walking and facing, held and prioritised interactions,
 * the inventory, the cauldron, the day cycle up to the score screen, audio and cameras. Each test
 * loads scene 1 with its own seed. Several tests place a Beacon, a minimal interactable whose
 * priority can be changed and which counts its uses, so that it competes with the trial stall.
 * Results are read from transforms, shader globals, UI text and the live Cinemachine camera.
 */
using System.Linq;
using Cinemachine;
using Host;
using Photon.Pun;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class TownTests
{
    class Beacon : Interactable
    {
        /// <summary>
        /// Priority starts at 20, and tests change prio at runtime to move the selection.
        /// </summary>
        public int prio = 20, used;
        public override int priority => prio;
        public override void Interact() => used++;
    }

    static Beacon Put(Vector3 at)
    {
        var go = new GameObject("Beacon");
        go.transform.position = at;
        go.AddComponent<BoxCollider>();
        return go.AddComponent<Beacon>();
    }

    static FishData Fish(string name) => Assets.FishNamed(name);
    /// <summary>
    /// Count label inside the object named Slot followed by i.
    /// </summary>
    static string Slot(int i) => Play.Go("Slot" + i).GetComponentInChildren<TextMeshProUGUI>().text;
    static CinemachineVirtualCamera Live => (CinemachineVirtualCamera)Play.Find<CinemachineBrain>().ActiveVirtualCamera;
    static string Skin => Play.Player.GetComponentInChildren<SkeletonMecanim>().skeleton.Skin.Name;

    [Fact]
    public void TownAloneJoinsOfflineTownAndSpawnsThePlayer()
    {
        Play.Scene(1, 5);
        Play.Do("wait 0.5");
        var p = Play.Player;
        Assert.Equal("OfflineTown", PhotonNetwork.CurrentRoom.Name);
        Assert.True(p.photonView.IsMine);
        Assert.Single(Object.FindObjectsOfType<CharacterManager>());
        // The player spawns on the ground within 1.5 units in x and 0.5 units in z of the origin.
        Assert.Equal(0, p.transform.position.y, 3);
        Assert.True(Mathf.Abs(p.transform.position.x) <= 1.5f && Mathf.Abs(p.transform.position.z) <= 0.5f);
        // The player camera follows the player and is live at priority 10, and the world UI pieces
        // sit on the player's own anchors.
        Assert.Same(p.transform, CameraManager.Instance.PlayerVCam.Follow);
        Assert.Equal("PlayerVCam", Live.name);
        Assert.Equal(10, CameraManager.Instance.PlayerVCam.Priority);
        Assert.Equal("OFFLINETOWN", Play.Find<BannerNameManager>().bannerText.text);
        Assert.Same(p.transform.Find("Iteraction icon pos"), InteractionIcon.Instance.positionSetter.worldPositionTransform);
        Assert.Equal(p.transform.Find("fishingUI").position, FishingUI.Instance.transform.position);
        Assert.Same(p.GetPlayerInventory(), Play.Find<PlayerInventoryUI>().playerInventory);
        // Exactly one villager of each pair is active.
        foreach (var group in new[] { new[] { "Baker", "Miller" }, new[] { "Brewer", "Fisher" } })
            Assert.Single(group, n => Play.Find<InteractableVillager>(n).gameObject.activeInHierarchy);
        Assert.Equal(1.5f, Shader.GetGlobalFloat("_OutlineWidth"));
        Assert.Equal("paper", Shader.GetGlobalTexture("_PaperTexture").name);
    }

    [Fact]
    public void WalkingRightMovesAtMoveSpeedTurnsSideAndSteps()
    {
        Play.Scene(1, 6);
        var p = Play.Player;
        var skeleton = p.GetComponentInChildren<SkeletonMecanim>();
        var animator = skeleton.GetComponent<Animator>();
        float x = p.transform.position.x;
        // Holding d sets moving; the expected shift is 4 * 31 / 60, about 2.067 units, compared to
        // three decimals.
        Play.Do("press d", "wait 0.5");
        Assert.True(animator.GetBool("moving"));
        Play.Do("release d");
        Assert.Equal(4f * 31 / 60, p.transform.position.x - x, 3);
        // Facing right uses the side skin mirrored by an x scale of -1 and turns the fishing line
        // to Euler(0, -70, 0) applied to forward.
        Assert.Equal("side", Skin);
        Assert.Equal(-1, skeleton.transform.localScale.x);
        Assert.Equal(Quaternion.Euler(0, -70, 0) * Vector3.forward, p.fishingLine.transform.forward);
        Assert.True(Play.Heard("step 1") || Play.Heard("step 2"));
    }

    [Fact]
    public void SkinKeepsSideOnDiagonalsAndBlockingFlagsStopInput()
    {
        Play.Scene(1, 6);
        var p = Play.Player;
        // On a diagonal the side skin wins; w alone gives back and s gives front.
        Play.Do("press d", "press w", "wait 0.1");
        Assert.Equal("side", Skin);
        Play.Do("release d", "wait 0.1");
        Assert.Equal("back", Skin);
        Play.Do("release w", "hold s 0.1");
        Assert.Equal("front", Skin);

        // While NARRATIVE_SEQUENCE is set, held input leaves the position unchanged; once it is
        // unset, half a second on a moves the player more than 1.9 units left.
        p.SetBlockingFlag(CharacterBlockingFlags.NARRATIVE_SEQUENCE);
        var at = p.transform.position;
        Play.Do("hold a 0.5");
        Assert.Equal(at, p.transform.position);
        p.UnsetBlockingFlag(CharacterBlockingFlags.NARRATIVE_SEQUENCE);
        Play.Do("wait 0.1", "hold a 0.5");
        Assert.True(p.transform.position.x < at.x - 1.9f);
        // Lifted three units, the player is back on the ground within a second.
        p.transform.position = at + Vector3.up * 3;
        Play.Do("wait 1");
        Assert.Equal(0, p.transform.position.y, 3);
    }

    [Fact]
    public void HoldingEAtTheTrialStallGivesOneMaltCarp()
    {
        Play.Scene(1, 7);
        // At (-5, 0, 0) the stall is selected and the icon is shown, and a 2.5 s hold gives
        // exactly one fish.
        Play.Stand(new Vector3(-5, 0, 0));
        Assert.True(Play.Find<InteractableTrial>().selectedToInteract);
        Assert.True(InteractionIcon.Instance.visible);
        Play.Do("hold e 2.5");
        Assert.Equal(1, Play.Amount("Malt Carp"));
    }

    [Fact]
    public void HoldCancelsWhenLetGoEarlyOrTheTargetChanges()
    {
        Play.Scene(1, 7);
        Play.Stand(new Vector3(-5, 0, 0));
        var trial = Play.Find<InteractableTrial>();
        // Letting go at 0.5 s resets the hold percentage to 0.
        Play.Do("hold e 0.5");
        Assert.Equal(0, trial.InteractionHoldPercentage);

        Play.Do("press e", "wait 0.5");
        // The beacon appears 0.5 units away while e is held and takes the selection. After the
        // beacon is destroyed, e stays down 0.7 s longer on the stall. A 1.2 s hold earns a fish
        // in InventoryStacksByKindAndSlotsFollow, so a count of 0 shows the hold restarted when
        // the target changed.
        var beacon = Put(new Vector3(-5, 0, 0.5f));
        Play.Do("wait 0.5");
        Object.Destroy(beacon.gameObject);
        Play.Do("wait 0.7", "release e");
        Assert.Equal(0, beacon.used);
        Assert.Equal(0, Play.Amount("Malt Carp"));
    }

    [Fact]
    public void InteractionPicksHigherPriorityThenNearer()
    {
        Play.Scene(1, 7);
        Play.Stand(new Vector3(-5, 0, 0));
        var trial = Play.Find<InteractableTrial>();
        // A priority-20 beacon 1.2 units away wins. At priority 5 it loses even when it is 0.5
        // units away. Back at 20 it wins again, and tap e uses it once.
        var beacon = Put(new Vector3(-3.8f, 0, 0));
        Play.Do("wait 0.1");
        Assert.True(beacon.selectedToInteract && !trial.selectedToInteract);
        beacon.prio = 5;
        beacon.transform.position = new Vector3(-5, 0, 0.5f);
        Play.Do("wait 0.1");
        Assert.True(trial.selectedToInteract && !beacon.selectedToInteract);
        beacon.prio = 20;
        Play.Do("wait 0.1", "tap e");
        Assert.True(beacon.selectedToInteract && !trial.selectedToInteract);
        Assert.Equal(1, beacon.used);
    }

    [Fact]
    public void InventoryStacksByKindAndSlotsFollow()
    {
        Play.Scene(1, 8);
        Play.Stand(new Vector3(-5, 0, 0));
        // Two 1.2 s holds give two Malt Carp in slot 1.
        Play.Do("hold e 1.2", "hold e 1.2");
        Assert.Equal("2", Slot(1));
        var inv = Play.Player.GetPlayerInventory();
        // Adding the same kind in two calls makes a single stack of 4 in slot 2, shown with that
        // fish's icon.
        inv.AddFish(Fish("Barley Bass"), 3);
        inv.AddFish(Fish("Barley Bass"));
        Assert.Equal(2, inv.fishes.Count);
        Assert.Equal("4", Slot(2));
        Assert.Same(Fish("Barley Bass").Icon, Play.Go("Slot2").transform.Find("Icon").GetComponent<Image>().sprite);

        // Removing 10 from a stack of 2 removes the stack, so the slots shift: Barley Bass moves
        // to slot 1 and slot 2 empties.
        inv.RemoveFish(Fish("Malt Carp"), 10);
        Assert.Equal("4", Slot(1));
        Assert.Equal("", Slot(2));
        inv.RemoveFish(Fish("Barley Bass"));
        Assert.Equal("3", Slot(1));
        // The stack reference kept here reads 0 after 5 is removed from 3, and its slot empties;
        // removing a kind that is not held leaves an empty list.
        var stack = inv.GetInventoryFish(Fish("Barley Bass"));
        inv.RemoveFish(Fish("Barley Bass"), 5);
        Assert.Equal(0, stack.Amount);
        Assert.Equal("", Slot(1));
        inv.RemoveFish(Fish("Hop Trout"));
        Assert.Empty(inv.fishes);
    }

    [Fact]
    public void CauldronTakesAFishAndStirringScoresIt()
    {
        Play.Scene(1, 9);
        Play.Stand(new Vector3(-5, 0, 0));
        Play.Do("hold e 1.2");
        Play.Stand(new Vector3(4.8f, 0, 0));
        var cauldron = CauldronManager.Instance;
        // Tap e at the cauldron switches to its camera and shows the cursor.
        Play.Do("tap e", "wait 0.2");
        Assert.Equal("CauldronVCam", Live.name);
        Assert.True(Cursor.visible && cauldron.CauldronActive);

        // Clicking the slot spends the fish and drops its ingredient below y 0.8, and the beer
        // surface rises above 0.4; the flavour colour's red is kept for comparison.
        Play.Do("click Slot1", "wait 1.5");
        Assert.Equal(0, Play.Amount("Malt Carp"));
        var ingredient = Play.Find<CauldronIngredient>();
        Assert.Equal("Malt Carp", ingredient.fishData.FishName);
        Assert.True(ingredient.transform.position.y < 0.8f);
        Assert.True(Play.Go("BeerSurface").transform.position.y > 0.4f);
        float red = Shader.GetGlobalColor("_GlobalFlavourColor").r;

        // Three taps stir: the score is 30, or 60 for a bonus fish, and red falls by more than
        // 0.15. Holding s then leaves the cauldron, restoring the player camera, hiding the cursor
        // and unblocking input.
        Play.Do("tap e", "tap e", "tap e", "wait 2");
        bool wanted = ScoreManager.Instance.GetBonusFishes().Contains(Fish("Malt Carp"));
        Assert.Equal(wanted ? 60 : 30, ScoreManager.Instance.Score);
        Assert.True(Shader.GetGlobalColor("_GlobalFlavourColor").r < red - 0.15f);

        Play.Do("hold s 0.3", "wait 0.5");
        Assert.Equal("PlayerVCam", Live.name);
        Assert.False(cauldron.CauldronActive || Cursor.visible || Play.Player.IsInputBlocked);
    }

    [Fact]
    public void CauldronIgnoresClicksOutsideAndSlowStirring()
    {
        Play.Scene(1, 9);
        Play.Player.AddFishRPC(Fish("Hop Trout"), 1);
        Play.Stand(new Vector3(4.8f, 0, 0));
        // A click before the cauldron opens does nothing, and clicking the empty Slot2 while it is
        // open adds nothing.
        Play.Do("click Slot1");
        Assert.Equal(1, Play.Amount("Hop Trout"));
        Play.Do("tap e", "wait 0.2", "click Slot2", "wait 0.1");
        Assert.Empty(Object.FindObjectsOfType<CauldronIngredient>());
        // A single tap after the fish goes in scores nothing and leaves flavour at 0.5.
        Play.Do("click Slot1", "wait 1.5", "tap e", "wait 1");
        Assert.Single(Object.FindObjectsOfType<CauldronIngredient>());
        Assert.Equal(0, ScoreManager.Instance.Score);
        Assert.Equal(0.5f, CauldronManager.Instance.currentFlavour);
    }

    [Fact]
    public void TheGateStartsTheDayAndTheEndShowsTheScore()
    {
        Play.Scene(1, 11);
        var day = Play.Find<DayCycleManager>();
        var cauldron = CauldronManager.Instance;
        // Adding ingredients, placing a beacon and stirring before the gate do not start the
        // timer, and _DayCycle stays 0.
        cauldron.AddIngredient(Fish("Malt Carp"));
        cauldron.AddIngredient(Fish("Hop Trout"));
        Put(new Vector3(0, 0.5f, -10));
        Play.Do("wait 2");
        cauldron.StirCauldron();
        Assert.False(day.startedTimer);
        Assert.Equal(0, Shader.GetGlobalFloat("_DayCycle"));

        // Walking south from z -8.5 starts the day; 9.3 s later _DayCycle is 0.1 to one decimal,
        // and the progress slider shows the same value.
        Play.Stand(new Vector3(0, 0, -8.5f));
        Play.Do("hold s 0.3", "wait 9");
        Assert.True(day.startedTimer);
        Assert.Equal(0.1f, Shader.GetGlobalFloat("_DayCycle"), 1);
        Assert.Equal(Shader.GetGlobalFloat("_DayCycle"), day.dayProgressUI.value);
        // After 55 s the sun has the day colour; after 30 s more it has the night colour and the
        // night rotation.
        Play.Do("wait 55");
        Assert.Equal(day.dayColor, day.sun.color);
        Play.Do("wait 30");
        Assert.Equal(day.nightColor, day.sun.color);
        Assert.True((day.sun.transform.forward - day.nightRotation.forward).magnitude < 1e-3f);

        // After 12 s more there is one score entry per added ingredient, in the same order, each
        // with its icon, bonus marker and clip.
        Play.Do("wait 12");
        var entries = Play.Go("Entries").transform;
        var bonus = ScoreManager.Instance.GetBonusFishes();
        Assert.Equal(2, entries.childCount);
        for (int i = 0; i < 2; i++)
        {
            var fish = cauldron.AddedIngredients[i];
            var entry = entries.GetChild(i);
            Assert.Same(fish.Icon, entry.GetComponent<Image>().sprite);
            Assert.Equal(bonus.Contains(fish), entry.Find("bonus").gameObject.activeSelf);
            Assert.Equal(bonus.Contains(fish) ? "score success" : "score plain", entry.GetComponent<ScoreFishAudio>().source.clip.name);
        }
        // Bonus fish count twice their BaseScore; for example, a bonus fish of 30 and a plain fish
        // of 20 total 80.
        Assert.Equal(cauldron.AddedIngredients.Sum(f => bonus.Contains(f) ? 2 * f.BaseScore : f.BaseScore), ScoreManager.Instance.Score);
        Assert.Equal(ScoreManager.Instance.Score.ToString(), Play.Go("Score").GetComponent<TextMeshProUGUI>().text);
        float alpha = 1;
        // Multiplies CanvasGroup alphas from ScoreScreen up to the root before Leave unloads the
        // scene; a product above 0.5 means the screen was visibly shown.
        for (var t = Play.Go("ScoreScreen").transform; t != null; t = t.parent) alpha *= t.GetComponent<CanvasGroup>()?.alpha ?? 1;
        Play.Do("click Leave");
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.True(alpha > 0.5f, "the score screen sits under the faded canvas");
    }

    [Fact]
    public void SoundsPlayOnTheSfxGroupAndSongsCycle()
    {
        Play.Scene(1, 16);
        var audio = Play.Player.Audio;
        // A clip of 44100 samples at 44100 Hz lasts one second. The source plays on SFX at volume
        // 0.5, still exists after 0.9 s and is gone by 1.1 s.
        var source = audio.PlaySFXClip(AudioClip.Create("bell", 44100, 1, 44100, false), 0.5f);
        Assert.Equal("SFX", source.outputAudioMixerGroup.name);
        Assert.True(source.isPlaying && source.volume == 0.5f && Play.Heard("bell"));
        Play.Do("wait 0.9");
        Assert.True(source);
        Play.Do("wait 0.2");
        Assert.False(source);

        audio.ChangeSnapshot(audio.FishSnapshot, 0.5f);
        Assert.Same(audio.FishSnapshot, audio.FishSnapshot.audioMixer.currentSnapshot);

        var music = Play.Go("Music").GetComponent<AudioSource>();
        // The lazy query runs at ToArray; four changes cycle through three songs and wrap back to
        // the first.
        var songs = Enumerable.Range(0, 4).Select(_ => { MusicSource.Instance.ChangeSong(); return music.clip.name; });
        Assert.Equal(new[] { "song bite", "song reel", "song day", "song bite" }, songs.ToArray());
        Assert.True(music.isPlaying);

        var entry = Object.Instantiate(Assets.ScoreEntry).GetComponent<ScoreFishAudio>();
        // false picks the plain clip; true picks the success clip, with a pitch between 0.9 and
        // 1.2.
        entry.SetUp(false);
        Assert.Equal("score plain", entry.source.clip.name);
        entry.SetUp(true);
        Assert.Equal("score success", entry.source.clip.name);
        Assert.InRange(entry.source.pitch, 0.9f, 1.2f);
    }

    [Fact]
    public void CamerasSwitchShakeAndWorldUiFollows()
    {
        Play.Scene(1, 17);
        var cm = CameraManager.Instance;
        var main = Camera.main;
        cm.ChangeVCam(cm.RodVCam);
        Play.Do("wait 0.1");
        Assert.Same(cm.RodVCam, Live);

        var noise = cm.RodVCam.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
        // A shake of 1.3 over 0.5 s starts above 1.2, is between 0.5 and 0.8 at 0.25 s and is 0 by
        // 0.75 s.
        cm.CameraShake(1.3f, 0.5f);
        Assert.True(noise.m_AmplitudeGain > 1.2f);
        Play.Do("wait 0.25");
        Assert.InRange(noise.m_AmplitudeGain, 0.5f, 0.8f);
        Play.Do("wait 0.5");
        Assert.Equal(0, noise.m_AmplitudeGain);

        // The field of view reaches 40 within 0.35 s.
        cm.SetFOVImmediate(40);
        Play.Do("wait 0.35");
        Assert.Equal(40, main.fieldOfView, 3);

        cm.ChangeVCam(cm.PlayerVCam);
        // With the player at (0, 0, -2.2) the icon sits near its anchor; one unit to the right
        // moves it more than 50 pixels right with no vertical change.
        Play.Stand(new Vector3(0, 0, -2.2f));
        Play.Do("wait 0.1");
        var icon = (RectTransform)InteractionIcon.Instance.transform;
        Assert.True(icon.anchoredPosition.magnitude < 1);
        Play.Stand(new Vector3(1, 0, -2.2f));
        Play.Do("wait 0.1");
        Assert.True(icon.anchoredPosition.x > 50 && Mathf.Abs(icon.anchoredPosition.y) < 1);

        var banner = Play.Go("Banner").transform;
        // The banner's forward points away from the camera, and the main camera renders both depth
        // and depth normals.
        Assert.True(Vector3.Dot(banner.forward, (main.transform.position - banner.position).normalized) < -0.999f);
        Assert.Equal(DepthTextureMode.Depth | DepthTextureMode.DepthNormals, main.depthTextureMode);
        var blades = Play.Go("Windmill blades").transform;
        // The blades turn between 9.5 and 10.5 degrees in one second, measured by the angle
        // between the two up vectors.
        var up = blades.up;
        Play.Do("wait 1");
        Assert.InRange(System.Math.Acos(Vector3.Dot(up, blades.up)) * 180 / System.Math.PI, 9.5, 10.5);
    }
}

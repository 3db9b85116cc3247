/*
 * Drives the town scene through the fishing minigame, villager dialogue, the fox and dropped fish,
 * using Play's loader and input commands. Results are read back from canvas alphas, inventory
 * counts, heard clips and the live camera. Every test loads scene 1 first, and a few reload it
 * partway through to start a second case fresh. Cast puts the player on the pier and charges a
 * throw. Until runs frames until a condition holds, so a timing window can be checked from both
 * sides.
 */
using System;
using System.Linq;
using System.Reflection;
using Cinemachine;
using Host;
using Photon.Pun;
using Spine.Unity;
using UnityEngine;
using Xunit;

public class FishingTests
{
    /// <summary>
    /// Spot every cast starts from; a full cast from here lands over the fish bank.
    /// </summary>
    static readonly Vector3 Pier = new Vector3(0, 0, 5);

    static float Alpha(string group) => Play.Go(group).GetComponent<CanvasGroup>().alpha;
    /// <summary>
    /// Sums the three kinds the tests use, so a catch counts whichever kind bites.
    /// </summary>
    static int Caught => Play.Amount("Barley Bass") + Play.Amount("Hop Trout") + Play.Amount("Malt Carp");
    static CinemachineVirtualCamera Live => (CinemachineVirtualCamera)Play.Find<CinemachineBrain>().ActiveVirtualCamera;
    static bool Blocked => Play.Player.HasFlagActive(CharacterBlockingFlags.MINIGAME);

    /// <summary>
    /// Steps whole frames, adding each frame's Time.deltaTime, until done holds or seconds pass,
    /// then checks done once more. If done already holds, no frame runs, and the last frame can
    /// overshoot seconds by up to one frame.
    /// </summary>
    static bool Until(Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds && !done(); t += Time.deltaTime) EngineHost.RunFrame();
        return done();
    }

    /// <summary>
    /// Tap e enters the minigame, the one-second wait lets the throw bar show, then the charge
    /// command sets the throw strength; the default 1.5 s hold is the full cast, while a bare tap
    /// gives a short one.
    /// </summary>
    static void Cast(string charge = "hold e 1.5")
    {
        Play.Stand(Pier);
        Play.Do("tap e", "wait 1", charge);
    }

    [Fact]
    public void FishingAtThePierCatchesAFish()
    {
        Play.Scene(1);
        Play.Stand(Pier);
        Play.Do("tap e", "wait 1");
        // Entering the minigame raises the MINIGAME blocking flag and shows the throw bar; a 1.5 s
        // hold fills that bar past 0.7.
        Assert.True(Blocked);
        Assert.Equal(1, Alpha("Throw"));
        Play.Do("hold e 1.5");
        Assert.True(FishingUI.Instance.FillThrow.fillAmount > 0.7f);
        Play.Do("wait 0.1");
        Assert.True(Play.Player.fishingLine.launched);
        Play.Do("wait 3.5");
        // The fish has bitten 3.5 s after launch, so the quick-time prompt is up, and tapping e
        // then switches to the reel bar.
        Assert.True(Play.Player.fishingLine.hooked);
        Assert.Equal(1, Alpha("QuickTime"));
        Play.Do("tap e");
        Assert.Equal(1, Alpha("Reel"));
        Play.Do("wait 4");
        Assert.Equal(1, Caught);
        Assert.True(Play.Heard("catch success"));
        // After the catch the fishing UI is hidden and the player camera is live, yet the player
        // stays blocked until one more tap of e, which also clears the hooked fish.
        Assert.Equal(0, FishingUI.Instance.GetComponent<CanvasGroup>().alpha);
        Assert.Same(CameraManager.Instance.PlayerVCam, Live);
        Assert.True(Blocked);
        Play.Do("tap e", "wait 0.5");
        Assert.False(Blocked);
        Assert.Null(Play.Player.actualFish);
    }

    [Fact]
    public void BiteWaitIsHalvedOnlyOverTheFishBank()
    {
        Play.Scene(1);
        Cast();
        // Over the bank a full cast must bite within 3.1 s.
        Assert.True(Until(() => Play.Player.fishingLine.hooked, 3.1f));
        Assert.True(Play.Player.fishingLine.CheckFishBank());

        Play.Scene(1);
        Cast("tap e");
        // The short cast lands off the bank: there is no bite in the first 3.4 s but there is one
        // in the next 1.2 s, so it bites between 3.4 and 4.6 s.
        Assert.False(Until(() => Play.Player.fishingLine.hooked, 3.4f));
        Assert.True(Until(() => Play.Player.fishingLine.hooked, 1.2f));
        Assert.False(Play.Player.fishingLine.CheckFishBank());
    }

    [Fact]
    public void MovingBeforeTheBiteCancelsButNotOnceHooked()
    {
        Play.Scene(1);
        Cast();
        // Tapping s one second after the throw, before any bite, ends the session: there is no
        // bite song, the UI is hidden, nothing is caught and the block is lifted.
        Play.Do("wait 1", "tap s", "wait 6");
        Assert.False(Blocked);
        Assert.False(Play.Heard("song bite"));
        Assert.Equal(0, FishingUI.Instance.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(0, Caught);
        // Holding s now walks the player from z 5 to below 4, which shows that movement input is
        // back.
        Play.Do("hold s 0.5");
        Assert.True(Play.Player.transform.position.z < 4);
        Assert.Null(Play.Player.actualFish);

        Cast();
        // Once the fish is hooked, tapping d does not cancel the reel.
        Play.Do("wait 3.5", "tap e", "tap d", "wait 4");
        Assert.Equal(1, Caught);
    }

    [Fact]
    public void MissedBiteLosesTheFishAndLeavesTheNextSessionAlone()
    {
        Play.Scene(1);
        Cast();
        // Six idle seconds let the bite pass, so both the bite song and the failure clip play; one
        // tap of e then releases the player, and the next cast still catches.
        Play.Do("wait 6");
        Assert.True(Play.Heard("song bite"));
        Assert.True(Play.Heard("catch fail"));
        Assert.Equal(0, Caught);
        Assert.Equal(0, FishingUI.Instance.GetComponent<CanvasGroup>().alpha);
        Play.Do("wait 2", "tap e", "wait 0.5");
        Assert.False(Blocked);

        Cast();
        Play.Do("wait 3.5", "tap e", "tap d", "wait 4");
        Assert.Equal(1, Caught);
    }

    [Fact]
    public void ReelIsLostWhenTheFishLeavesTheGreen()
    {
        Play.Scene(1);
        // Overwrites the private fishes array on the scene's InteractableFish so that Malt Carp is
        // the only fish that can bite.
        typeof(InteractableFish).GetField("fishes", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(Play.Find<InteractableFish>(), new[] { Assets.FishNamed("Malt Carp") });
        Cast();
        Play.Do("wait 3.5", "tap e");
        Assert.Equal(1, Alpha("Reel"));
        // With no input the fish is outside the green zone after one second of reeling, and three
        // more seconds end in failure.
        Play.Do("wait 1");
        Assert.False(FishingUI.Instance.FishInsideGreen());
        Play.Do("wait 3");
        Assert.True(Play.Heard("catch fail"));
        Assert.Equal(0, Caught);
    }

    [Fact]
    public void VillagerNearbyTypesItsDialogue()
    {
        Play.Scene(1);
        var villagers = VillagerManager.Instance.Villagers;
        // The manager lists exactly Baker and then Brewer, and the baker's dialogue is the one
        // handed out for the fish it wants.
        Assert.Equal(new[] { "Baker", "Brewer" }, villagers.Select(v => v.name));
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<InteractableVillager>().Length);
        var baker = villagers[0];
        Assert.Same(baker.Dialogue, VillagerManager.Instance.GetFishDialogue(baker.WantedFish));

        var box = BasicTextDisplay.Instance;
        // Standing 1.5 units left of the baker opens the box, turns the player to the side skin
        // and colours the text from the speaker's profile.
        Play.Stand(baker.transform.position + new Vector3(-1.5f, 0, 0));
        Play.Do("wait 0.5");
        Assert.True(box.visible);
        Assert.Equal("side", Play.Player.GetComponentInChildren<SkeletonMecanim>().skeleton.Skin.Name);
        Assert.Equal(baker.GetComponent<DialogueRole>().characterProfile.TextColor, box.tm.color);
        // Typing shows 1 to 12 characters after 0.5 s and then stops at 13, the length of "Good
        // morning!", until enter is pressed.
        Assert.InRange(box.tm.maxVisibleCharacters, 1, 12);
        Play.Do("wait 2");
        Assert.Equal(13, box.tm.maxVisibleCharacters);
        // The first enter resumes typing without finishing the line; the second shows every parsed
        // character at once.
        Play.Do("tap enter", "wait 0.5");
        Assert.InRange(box.tm.maxVisibleCharacters, 14, box.tm.textInfo.characterCount - 1);
        Play.Do("tap enter");
        Assert.Equal(box.tm.textInfo.characterCount, box.tm.maxVisibleCharacters);
        Assert.Equal("Good morning! My oven wants a Barley Bass today.", box.tm.GetParsedText());

        // Moving six units away closes the box.
        Play.Stand(baker.transform.position + new Vector3(-6, 0, 0));
        Play.Do("wait 0.5");
        Assert.False(box.visible);
    }

    [Fact]
    public void VillagerTalksOnlyWithinTwoUnitsAndPausesWhereThePauseStands()
    {
        Play.Scene(1);
        var brewer = VillagerManager.Instance.Villagers[1];
        // At 2.2 units the brewer stays silent. At 1.5 units the whole line is visible within 4 s,
        // so typing never stops before the end of this line.
        Play.Stand(brewer.transform.position + new Vector3(0, 0, 2.2f));
        Play.Do("wait 1");
        Assert.False(BasicTextDisplay.Instance.visible);

        Play.Stand(brewer.transform.position + new Vector3(0, 0, 1.5f));
        Play.Do("wait 4");
        Assert.Equal("A Malt Carp makes the darkest ale.".Length, BasicTextDisplay.Instance.tm.maxVisibleCharacters);
    }

    static WildAnimal Fox => Play.Find<WildAnimal>("Fox");
    /// <summary>
    /// Reads the noise amplitude on whichever virtual camera is live.
    /// </summary>
    static float Shake => Live.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain;

    [Fact]
    public void FoxStealsAFishPushesThePlayerAndDropsIt()
    {
        Play.Scene(1);
        var fish = Assets.FishNamed("Hop Trout");
        Play.Player.AddFishRPC(fish, 1);
        // With one Hop Trout held, standing two units off alerts the fox within 0.1 s.
        Play.Stand(Fox.transform.position + new Vector3(2, 0, 0));
        Play.Do("wait 0.1");
        Assert.True(Fox.alertIcon.activeSelf);
        Assert.True(Play.Heard("fox bark"));
        var before = Play.Player.transform.position;
        // Within 2 s the fox holds the stolen fish, the inventory has lost it, the player is
        // knocked more than one unit and the camera shakes.
        Assert.True(Until(() => Fox.heldFishPivot.activeSelf, 2));
        Assert.Same(fish, Fox.heldFish);
        Assert.Equal(0, Play.Amount("Hop Trout"));
        Assert.True(Vector3.Distance(before, Play.Player.transform.position) > 1);
        Assert.True(Shake > 0);
        // The fish is still held 2.5 s later, and by 0.6 s after that it has been dropped as a
        // pickable carrying the same data.
        Play.Do("wait 2.5");
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<FishPickable>());
        Play.Do("wait 0.6");
        Assert.False(Fox.heldFishPivot.activeSelf);
        Assert.Same(fish, Play.Find<FishPickable>().fishData);
    }

    [Fact]
    public void FoxLosesFarTargetsStealsNothingFromEmptyHandsAndSparesFishers()
    {
        Play.Scene(1);
        Play.Player.AddFishRPC(Assets.FishNamed("Hop Trout"), 1);
        // Moving from three to nine units away ends the chase, and standing two units off again
        // for 2 s takes nothing.
        Play.Stand(Fox.transform.position + new Vector3(3, 0, 0));
        Play.Do("wait 0.3");
        Play.Stand(Fox.transform.position + new Vector3(9, 0, 0));
        Play.Do("wait 0.5");
        Assert.False(Fox.Animator.GetBool("chasing"));
        Play.Stand(Fox.transform.position + new Vector3(2, 0, 0));
        Play.Do("wait 2");
        Assert.Equal(1, Play.Amount("Hop Trout"));

        // An empty-handed player is still knocked back, but nothing is held or dropped.
        Play.Scene(1);
        var before = Fox.transform.position + new Vector3(2, 0, 0);
        Play.Stand(before);
        Assert.True(Until(() => Vector3.Distance(before, Play.Player.transform.position) > 1, 2));
        Assert.False(Fox.heldFishPivot.activeSelf);
        Assert.Null(Fox.heldFish);
        Play.Do("wait 4");
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<FishPickable>());

        Play.Scene(1);
        Play.Player.AddFishRPC(Assets.FishNamed("Hop Trout"), 1);
        // Setting actualFish marks the player as fishing: the fish is still stolen, but there is
        // no push and no shake.
        Play.Player.actualFish = Play.Find<InteractableFish>();
        before = Fox.transform.position + new Vector3(2, 0, 0);
        Play.Stand(before);
        Assert.True(Until(() => Fox.heldFishPivot.activeSelf, 2));
        Assert.Equal(0, Play.Amount("Hop Trout"));
        Assert.True(Vector3.Distance(before, Play.Player.transform.position) < 0.1f);
        Assert.Equal(0, Shake);
    }

    [Fact]
    public void FishPickableIsPickedUpWithinItsRadius()
    {
        Play.Scene(1);
        var fish = Assets.FishNamed("Malt Carp");
        // Spawned at (3, 0, 3), the pickable survives the player at 1.5 units and is taken at 0.5
        // units, so its pickup radius lies between the two.
        var pickable = PhotonNetwork.Instantiate("FishPickable", new Vector3(3, 0, 3), Quaternion.identity);
        pickable.GetComponent<FishPickable>().SetDataRPC(fish);
        Play.Stand(new Vector3(3, 0, 1.5f));
        Assert.True(pickable);
        Play.Stand(new Vector3(3, 0, 2.5f));
        Play.Do("wait 0.1");
        Assert.Equal(1, Play.Amount("Malt Carp"));
        Assert.False(pickable);
    }
}

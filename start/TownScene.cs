// Scene 1, the town, as the host's builder lays it out. The player spawns within 1.5 of the square (0, 0); the
// fishing pier is north at (0, 6), the cauldron east at (6, 0), the trial stall west at (-6, 0), the
// villagers south-east (4, -5) and south-west (-4, -5), the timer gate south at (0, -10) and the fox
// roams north-east around (10, 10).
using System.Collections.Generic;
using Cinemachine;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using static Host.Build;
using static Host.Assets;

namespace Host
{
    public static class TownScene
    {
        public static void Build()
        {
            Add<NetworkManager>(Go("NetworkManager"), ("m_forceOfflineTest", true));
            Add<GlobalInputs>(Go("GlobalInputs"), ("inputActions", Input));
            Add<FishDataManager>(Go("FishDataManager"), ("m_fishes", new List<FishData>(Fishes)));
            Cameras();
            var canvas = Canvas();
            Add<MusicSource>(Go("MusicSource"), ("songClips", new[] { Clip("song day", 60), Clip("song bite", 60), Clip("song reel", 60) }),
                ("musicSource", Add<AudioSource>(Go("Music"))));
            Add<DialogueManager>(Go("DialogueManager"));
            Add<ScoreManager>(Go("ScoreManager"));
            var banner = Go("Banner", null, new Vector3(0, 3, -2));
            Add<BannerNameManager>(banner, ("bannerText", Add<TextMeshPro>(banner)));
            Add<CameraBillboard>(banner);
            var library = Asset<GlobalShaderLibrary>("Town globals",
                ("mGlobalFloatLibrary", new List<GlobalShaderFloat> { new GlobalShaderFloat("_OutlineWidth", 1.5f) }),
                ("mGlobalColorLibrary", new List<GlobalShaderColor> { new GlobalShaderColor("_ShadowColor", new Color(0.2f, 0.1f, 0.3f)) }),
                ("mGlobalTextureLibrary", new List<GlobalShaderTexture> { new GlobalShaderTexture("_PaperTexture", new Texture2D { name = "paper" }) }));
            Add<GlobalShaderManager>(Go("GlobalShaderManager"), ("mLibraries", new List<GlobalShaderLibrary> { library }));
            Add<Blades>(Go("Windmill blades", null, new Vector3(-10, 6, 12)));

            var spawn = Go("CharacterSpawnManager");
            Go("SpawnA", spawn.transform, new Vector3(1, 0, 0));
            Go("SpawnB", spawn.transform, new Vector3(-1, 0, 0));
            Add<CharacterSpawnManager>(spawn);

            var pier = Go("FishingSpot", null, new Vector3(0, 0, 6));
            Box(pier, Vector3.one);
            Add<InteractableFish>(pier, ("fishes", new[] { FishNamed("Barley Bass"), FishNamed("Hop Trout") }), ("characterDirection", new Vector2(0, 1)),
                ("target", Go("Target", pier.transform, new Vector3(0, 0, 4)).transform), ("successClip", Clip("catch success")),
                ("failClip", Clip("catch fail")), ("throwClip", Clip("throw", 2)));
            var bank = Go("FishBank", null, new Vector3(0, -1, 12));
            bank.layer = FishBankLayer;
            Box(bank, new Vector3(12, 1, 8));

            var trial = Go("TrialStall", null, new Vector3(-6, 0, 0));
            Box(trial, Vector3.one);
            Add<InteractableTrial>(trial, ("fish", FishNamed("Malt Carp")), ("holdInteraction", true), ("holdDuration", 1f));

            Cauldron();
            var day = DayCycle(canvas);
            var gate = Go("TimerGate", null, new Vector3(0, 1, -10));
            Box(gate, new Vector3(20, 2, 1), true);
            Add<TimerStartTrigger>(gate, ("dayCycleManager", day));
            Villagers();
            Fox();
        }

        static void Cameras()
        {
            var main = Go("Main Camera", null, new Vector3(0, 10, -10));
            main.tag = "MainCamera";
            Add<Camera>(main);
            var brain = Add<CinemachineBrain>(main);
            Add<CameraBufferWrite>(main, ("m_depthTextureMode", DepthTextureMode.Depth | DepthTextureMode.DepthNormals));
            CinemachineVirtualCamera VCam(string name, Vector3 position, int priority)
            {
                var go = Go(name, null, position);
                go.transform.rotation = Quaternion.Euler(45, 0, 0);
                Add<CinemachineBasicMultiChannelPerlin>(go);
                return Add<CinemachineVirtualCamera>(go, ("m_Priority", priority));
            }
            Add<CameraManager>(Go("CameraManager"), ("playerVCam", VCam("PlayerVCam", new Vector3(0, 10, -10), 10)),
                ("chargeRodVCam", VCam("ChargeRodVCam", new Vector3(0, 5, 0), 0)), ("rodVCam", VCam("RodVCam", new Vector3(0, 6, -2), 0)),
                ("cauldronVCam", VCam("CauldronVCam", new Vector3(6, 4, -3), 0)), ("brain", brain));
        }

        static GameObject Canvas()
        {
            var canvas = Go("Canvas", ui: true);
            var rect = (RectTransform)canvas.transform;
            rect.sizeDelta = new Vector2(1920, 1080);
            Add<CanvasGroup>(canvas);
            FishingOverlay(canvas);

            WorldToCanvasPosSetter Setter(GameObject go) =>
                Add<WorldToCanvasPosSetter>(go, ("canvas", rect), ("rectTransform", (RectTransform)go.transform));
            var icon = Go("InteractionIcon", canvas.transform, ui: true);
            Add<InteractionIcon>(icon, ("positionSetter", Setter(icon)));
            var box = Go("DialogueBox", canvas.transform, ui: true);
            Add<BasicTextDisplay>(box, ("tm", Child<TextMeshProUGUI>(box, "Text", ui: true)), ("positionSetter", Setter(box)),
                ("textSizeFitter", Add<TextSizeFitter>(box)));

            var inventory = Go("Inventory", canvas.transform, ui: true);
            var slots = new List<FishItemDisplay>();
            for (int i = 1; i <= 4; i++)
            {
                var slot = Go("Slot" + i, inventory.transform, new Vector3(i * 120, 0, 0), true);
                slots.Add(Add<FishItemDisplay>(slot, ("icon", Child<Image>(slot, "Icon", ui: true)), ("button", Add<Button>(slot)),
                    ("amountText", Child<TextMeshProUGUI>(slot, "Amount", ui: true))));
            }
            Add<PlayerInventoryUI>(inventory, ("fishItemDisplays", slots));

            var screen = Go("ScoreScreen", Go("ScoreCanvas", ui: true).transform, ui: true);
            var entries = Go("Entries", screen.transform, ui: true);
            Add<ScoreDisplayManager>(Go("ScoreDisplayManager"), ("scoreScreen", screen), ("fishEntryPrefab", ScoreEntry.GetComponent<ScoreFishAudio>()),
                ("fishEntryParent", entries.transform), ("scoreText", Child<TextMeshProUGUI>(screen, "Score", ui: true)),
                ("leaveButton", Child<Button>(screen, "Leave", ui: true)));
            screen.SetActive(false);
            return canvas;
        }

        // The world-space fishing overlay: bar, green zone and fish each with "l" and "r" edges, in
        // canvas units, shown at 0.005 world units a unit.
        static void FishingOverlay(GameObject canvas)
        {
            var ui = Go("FishingUI", canvas.transform, ui: true);
            ui.transform.localScale = Vector3.one * 0.005f;
            Add<CanvasGroup>(ui);
            CanvasGroup Group(string name) => Child<CanvasGroup>(ui, name, ui: true);
            Image Bar(GameObject parent, string name, float halfWidth, float z = 0)
            {
                var image = Child<Image>(parent, name, new Vector3(0, 0, z), true);
                Go("l", image.transform, new Vector3(-halfWidth, 0, 0), true);
                Go("r", image.transform, new Vector3(halfWidth, 0, 0), true);
                return image;
            }
            var throwGroup = Group("Throw");
            var quickTime = Group("QuickTime");
            var reel = Group("Reel");
            Add<FishingUI>(ui, ("fillThrow", Child<Image>(throwGroup.gameObject, "FillThrow", ui: true)),
                ("circle", Child<Image>(quickTime.gameObject, "Circle", ui: true)), ("fillReel", Child<Image>(reel.gameObject, "FillReel", ui: true)),
                ("top", Bar(reel.gameObject, "Top", 200)), ("greenImage", Bar(reel.gameObject, "Green", 70)), ("fishImage", Bar(reel.gameObject, "Fish", 15, -1)),
                ("throwGroup", throwGroup), ("quickTimeGroup", quickTime), ("reelGroup", reel),
                ("waterParticles", Child<ParticleSystem>(ui, "WaterParticles")));
        }

        static void Cauldron()
        {
            var cauldron = Go("Cauldron", null, new Vector3(6, 0, 0));
            Box(cauldron, new Vector3(1.5f, 1, 1.5f));
            Add<InteractableCauldron>(cauldron);
            Add<PhotonView>(cauldron);
            var liquid = Go("Liquid", cauldron.transform, new Vector3(0, 0.6f, 0));
            Box(liquid, new Vector3(2, 0.4f, 2), true);
            Add<LiquidPhysics>(liquid);
            Add<CauldronManager>(cauldron, ("spawnArea", 0.3f), ("liquidRenderer", Child<SpriteRenderer>(cauldron, "LiquidSprite")),
                ("colorMixSpeed", 2f), ("flavourColor0", new Color(0.95f, 0.75f, 0.3f)), ("flavourColor1", new Color(0.35f, 0.15f, 0.05f)),
                ("spoonPivot", Go("SpoonPivot", cauldron.transform, new Vector3(0, 1, 0)).transform),
                ("beerSurface", Go("BeerSurface", cauldron.transform, new Vector3(0, 0.2f, 0)).transform),
                ("minLiquidLevel", Go("MinLevel", cauldron.transform, new Vector3(0, 0.2f, 0)).transform),
                ("maxLiquidLevel", Go("MaxLevel", cauldron.transform, new Vector3(0, 1, 0)).transform),
                ("spoonMaxSpeed", 360f), ("spoonAcceleration", 120f), ("spoonDrag", 30f),
                ("spawnTransform", Go("IngredientSpawn", cauldron.transform, new Vector3(0, 2.5f, 0)).transform));
        }

        static DayCycleManager DayCycle(GameObject canvas)
        {
            var go = Go("DayCycle");
            Add<PhotonView>(go);
            Color day = new Color(1, 0.96f, 0.84f);
            var sun = Add<Light>(Go("Sun", null, new Vector3(0, 20, 0)));
            sun.color = day;
            sun.transform.rotation = Quaternion.Euler(50, -30, 0);
            var dayRotation = Go("DayRotation", go.transform);
            dayRotation.transform.rotation = Quaternion.Euler(50, -30, 0);
            var nightRotation = Go("NightRotation", go.transform);
            nightRotation.transform.rotation = Quaternion.Euler(10, 150, 0);
            var timer = Go("TimerCanvas", canvas.transform, ui: true);
            Add<Animator>(timer);
            return Add<DayCycleManager>(go, ("dayRotation", dayRotation.transform), ("nightRotation", nightRotation.transform), ("sun", sun),
                ("dayDuration", 90f), ("nightWaitTime", 10f), ("dayColor", day), ("nightColor", new Color(0.3f, 0.35f, 0.6f)),
                ("dayProgressUI", Child<Slider>(canvas, "DayProgress", ui: true)), ("allCanvas", canvas.GetComponent<CanvasGroup>()),
                ("timerCanvas", Add<CanvasGroup>(timer)));
        }

        static void Villagers()
        {
            var dialogues = new List<FishDialogue>();
            InteractableVillager Villager(string name, Vector3 position, Color color, string wants, string text)
            {
                var spot = Go(name + "'s house", null, position);
                var go = Go(name, spot.transform);
                var profile = Asset<CharacterProfile>(name, ("id", name.ToLowerInvariant()), ("textColor", color));
                var role = Add<DialogueRole>(go, ("characterProfile", profile));
                var dialogue = Asset<FishDialogue>(name + " wants " + wants, ("fishAttached", FishNamed(wants)),
                    ("sentences", new List<Sentence> { new Sentence { text = text, speakerID = profile.ID } }));
                dialogues.Add(dialogue);
                return Add<InteractableVillager>(go, ("dialogue", dialogue), ("dialogueRoles", new List<DialogueRole> { role }),
                    ("wantedFish", FishNamed(wants)));
            }
            var east = new Vector3(4, 0, -5);
            var west = new Vector3(-4, 0, -5);
            var groups = new[]
            {
                new VillagerGroup { villagers = new List<InteractableVillager>
                {
                    Villager("Baker", east, new Color(0.9f, 0.6f, 0.2f), "Barley Bass", "Good morning!{pause} My oven wants a <shake>[fish]</shake> today."),
                    Villager("Miller", east, new Color(0.5f, 0.7f, 0.9f), "Hop Trout", "The wind is up!{shake} Bring me a [fish] for the brew."),
                } },
                new VillagerGroup { villagers = new List<InteractableVillager>
                {
                    Villager("Brewer", west, new Color(0.6f, 0.3f, 0.1f), "Malt Carp", "A [fish] makes the darkest ale.{pause} Catch me one!"),
                    Villager("Fisher", west, new Color(0.2f, 0.6f, 0.4f), "Hop Trout", "Nothing bites today...{shake} Is a [fish] too much to ask?"),
                } },
            };
            Add<VillagerManager>(Go("VillagerManager"), ("fishDialogues", dialogues), ("villagerGroups", groups));
        }

        static void Fox()
        {
            var fox = Go("Fox", null, new Vector3(10, 0, 10));
            Add<PhotonView>(fox);
            Add<NavMeshAgent>(fox);
            var alert = Go("Alert", fox.transform, new Vector3(0, 2, 0));
            Add<Animator>(alert);
            alert.SetActive(false);
            var held = Go("HeldFish", fox.transform, new Vector3(0.5f, 0.5f, 0));
            Add<SpriteRenderer>(held);
            held.SetActive(false);
            Add<WildAnimal>(fox, ("walkRadius", 3f), ("wanderSpeed", 1.5f), ("chaseSpeed", 5f), ("fleeSpeed", 6f), ("detectionRadius", 4f),
                ("loseTargetRadius", 8f), ("fleeRadius", 8f), ("heldFishPivot", held), ("attackRadius", 1f), ("attackCooldown", 2f),
                ("fleeCooldown", 6f), ("fleeDropItemCooldown", 3f), ("alertIcon", alert), ("smokeVFX", Child<ParticleSystem>(fox, "Smoke")),
                ("animator", Child<Animator>(fox, "Sprite")), ("chaseClips", new[] { Clip("fox bark") }), ("attackVFX", AttackVFX),
                ("attackVFXPos", Go("AttackVFXPos", fox.transform, new Vector3(0, 0.5f, 0)).transform));
        }
    }
}

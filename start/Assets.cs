// The game's assets as the host loads them: fish data, prefabs registered for Resources, and the
// input asset. Art and sound are blank placeholders with names.
using System.Linq;
using Photon.Pun;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static class Assets
    {
        public const int FishBankLayer = 4;
        public static FishData[] Fishes { get; private set; }
        public static InputActionAsset Input { get; private set; }
        public static GameObject ScoreEntry { get; private set; }
        public static GameObject AttackVFX { get; private set; }

        /// <summary>Clears the engine and registers the scenes, the assets and the Resources prefabs.</summary>
        public static void Boot()
        {
            EngineHost.Reset();
            Input = InputAsset();
            EngineHost.BuildAssets(Prefabs);
            EngineHost.RegisterScene(0, MenuScene.Build);
            EngineHost.RegisterScene(1, TownScene.Build);
        }

        static void Prefabs()
        {
            Fishes = new[]
            {
                Fish(1, "Barley Bass", size: 3, speed: 1, strength: 0.5f, flavour: -0.5f, score: 10),
                Fish(2, "Hop Trout", size: 3, speed: 1.5f, strength: 0.8f, flavour: 0.5f, score: 20),
                Fish(3, "Malt Carp", size: 1.5f, speed: 2, strength: 1.5f, flavour: 1, score: 30),
            };
            ScoreEntry = ScoreEntryPrefab();
            AttackVFX = Go("AttackVFX");
            EngineHost.RegisterResource("Player", PlayerPrefab());
            EngineHost.RegisterResource("FishPickable", FishPickablePrefab());
        }

        static InputActionAsset InputAsset()
        {
            var asset = ScriptableObject.CreateInstance<InputActionAsset>();
            var gameplay = new InputActionMap("Gameplay");
            gameplay.AddAction("Move").AddCompositeBinding("2DVector")
                .With("Up", "<Keyboard>/w").With("Down", "<Keyboard>/s").With("Left", "<Keyboard>/a").With("Right", "<Keyboard>/d");
            gameplay.AddAction("Interact", "<Keyboard>/e");
            var fishing = new InputActionMap("Fishing");
            fishing.AddAction("Interact", "<Keyboard>/e");
            var ui = new InputActionMap("UI");
            ui.AddAction("submit", "<Keyboard>/enter");
            asset.actionMaps.AddRange(new[] { gameplay, fishing, ui });
            return asset;
        }

        static FishData Fish(int id, string name, float size, float speed, float strength, float flavour, int score)
        {
            var fish = Asset<FishData>(name, ("id", id), ("icon", Sprite(name + " icon")), ("fishName", name), ("minHookTime", 2f),
                ("maxHookTime", 3f), ("hookQuickTime", 2f), ("succesTime", 3f), ("speed", speed), ("flavour", flavour),
                ("strength", strength), ("size", size), ("baseScore", score));
            var ingredient = Go(name + " ingredient");
            Box(ingredient, Vector3.one * 0.3f);
            var body = Add<Rigidbody>(ingredient);
            Add<CauldronIngredient>(ingredient, ("renderer", Add<SpriteRenderer>(ingredient)), ("rb", body));
            fish.CauldronIngredient = ingredient.GetComponent<CauldronIngredient>();
            return fish;
        }

        static GameObject ScoreEntryPrefab()
        {
            var entry = Go("ScoreFish", ui: true);
            Add<Image>(entry);
            Go("bonus", entry.transform, ui: true);
            Add<ScoreFishAudio>(entry, ("source", Add<AudioSource>(entry)), ("success", Clip("score success")), ("fail", Clip("score plain")));
            return entry;
        }

        static GameObject FishPickablePrefab()
        {
            var pickable = Go("FishPickable");
            Add<PhotonView>(pickable);
            Add<FishPickable>(pickable, ("pickRadius", 1f), ("spriteRenderer", Add<SpriteRenderer>(pickable)));
            return pickable;
        }

        static GameObject PlayerPrefab()
        {
            var player = Go("Player");
            Set(player.AddComponent<CharacterController>(), ("center", new Vector3(0, 1, 0)));
            Add<PhotonView>(player);
            var inventory = Add<PlayerInventory>(player, ("fishDatas", Fishes));

            var mixer = new AudioMixer { name = "Mixer" };
            AudioMixerSnapshot Snapshot(string name) => new AudioMixerSnapshot { name = name, audioMixer = mixer };
            var audio = Add<AudioManager>(player, ("walkSnapshot", Snapshot("Walk")), ("fishSnapshot", Snapshot("Fish")),
                ("catchSnapshot", Snapshot("Catch")), ("scoreSnapshot", Snapshot("Score")),
                ("sfxGroup", new AudioMixerGroup { name = "SFX", audioMixer = mixer }), ("catchSucces", Clip("catch")));

            var line = LinePrefab(player);

            var skeletonGo = Go("Skeleton", player.transform);
            var skeleton = Add<SkeletonMecanim>(skeletonGo, ("initialSkinName", "front"));
            var animator = Add<Animator>(skeletonGo);
            foreach (var skin in new[] { "front", "back", "side" }) animator.AddEvent("fishing_throw_" + skin, "Throw");
            animator.AddEvent("moving", "Footstep");
            Add<CharacterSpineEvents>(skeletonGo, ("fishingLine", line));
            Add<CharacterFootsteps>(skeletonGo, ("audioSource", Add<AudioSource>(skeletonGo)), ("minPitch", 0.9f), ("maxPitch", 1.1f),
                ("footsteps", new[] { Clip("step 1", 0.3f), Clip("step 2", 0.3f) }));

            var character = Add<CharacterManager>(player, ("moveSpeed", 4f), ("animator", animator), ("skeleton", skeleton),
                ("fishingLine", line), ("playerInventory", inventory), ("audio", audio));

            var interaction = Go("Interaction", player.transform, new Vector3(0, 1, 0));
            Box(interaction, new Vector3(3, 2, 3), true);
            Add<CharacterInteraction>(interaction, ("player", character));
            Go("fishingUI", player.transform, new Vector3(0, 2.6f, 0));
            Go("Iteraction icon pos", player.transform, new Vector3(0, 2.2f, 0));
            return player;
        }

        static FishingLine LinePrefab(GameObject player)
        {
            var go = Go("FishingLine", player.transform, new Vector3(0, 1, 0));
            var projectile = Go("Projectile", go.transform);
            var endPoint = Go("CatchedFishEndPoint", go.transform, new Vector3(0, 1.5f, 0));
            endPoint.transform.localScale = Vector3.one * 1.2f;
            ParticleSystem Vfx(string name) => Child<ParticleSystem>(go, name);
            return Add<FishingLine>(go, ("hook", Go("Hook", projectile.transform)), ("fishingTip", Go("Tip", go.transform, new Vector3(0, 0.5f, 0.3f)).transform),
                ("line", Add<LineRenderer>(go)), ("Target", Go("Target", go.transform).transform), ("Projectile", projectile.transform),
                ("launchDistance", 6f), ("fishBankLayer", (LayerMask)(1 << FishBankLayer)),
                ("fishSprite", Child<SpriteRenderer>(projectile, "FishSprite")), ("catchedFishEndPoint", endPoint.transform),
                ("fishSpriteFast", Child<SpriteRenderer>(go, "FishSpriteFast")), ("fishNameFast", Child<TextMeshPro>(go, "FishNameFast")),
                ("returnCurve", AnimationCurve.Linear(0, 0, 1, 1)), ("catchFishCurve", AnimationCurve.Linear(0, 0, 1, 1)),
                ("returnHeightCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0))),
                ("catchedFishName", Child<TextMeshPro>(go, "CatchedFishName", new Vector3(0, 2, 0))),
                ("ringsVFX", Vfx("Rings")), ("splashVFX", Vfx("Splash")), ("tensionVFX", Vfx("Tension")),
                ("catchedFishMidPoint", Go("CatchedFishMidPoint", go.transform, new Vector3(0, 1, 0)).transform),
                ("waterClip", Clip("splash")));
        }

        public static FishData FishNamed(string name) => Fishes.First(f => f.FishName == name);
    }
}

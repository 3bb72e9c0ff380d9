// The host's part: builds in code the scene that the engine would load, with the game's components
// and their inspector fields set. Art and sound are blank placeholders.
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using UnityEngine.Video;

public static class SteakScene
{
    /// <summary>
    /// Layer numbers for the track pieces. Section() puts lane-specific blocks on Lane0 plus the
    /// lane number, and ground, rails and pickups on AllLanes.
    /// </summary>
    private const int Lane0 = (int)SteakCharacterControllerComponent.SceneLayer.SceneLayer_Lane0;
    private const int AllLanes = (int)SteakCharacterControllerComponent.SceneLayer.SceneLayer_AllLanes;

    /// <summary>Adds the devices and the scene's objects; the first frame starts the game.</summary>
    public static void Load()
    {
        // The names must be set before the level is chosen. Program's Dump prints
        // names[GetQualityLevel()], so level 2 shows as "High", and an empty names array would
        // make that lookup fail.
        QualitySettings.names = new[] { "Low", "Medium", "High" };
        QualitySettings.SetQualityLevel(2);
        Screen.SetResolution(1920, 1080, true);
        // One keyboard and three gamepads. Program's "pad1." to "pad3." prefixes pick the first to
        // third Gamepad in InputSystem.devices, and "pad4." finds no device, so that line is
        // skipped as unknown.
        InputSystem.AddDevice<Keyboard>();
        for (int i = 0; i < 3; ++i)
        {
            InputSystem.AddDevice<Gamepad>();
        }

        // Prefabs sit under an inactive root, so that only their copies are live.
        Transform prefabs = Child("Prefabs", null).transform;
        // Deactivated before anything is put under it, so every prefab below is inactive in the
        // hierarchy and FindObjectsOfType and Dump skip it.
        prefabs.gameObject.SetActive(false);

        // Music loops for good: the AudioSource stub only stops a source that does not loop, so
        // once played it stays in Dump's "playing" list.
        AudioSource music = Add<AudioSource>("Music", null);
        music.gameObject.AddComponent<MusicBehaviour>();
        music.clip = Clip("Music", 120);
        music.loop = true;

        GameplayLoopManager loop = Add<GameplayLoopManager>("GameplayLoopManager", null);
        loop.Music = music;
        loop.CoreAnimator = Add<Animator>("Core", null);
        loop.CharactersNames = new[] { "Sirloin", "Rump", "Fillet", "T-Bone" };
        // One model per name, in the same order. CharacterSelectScreen keeps SelectedCharacter as
        // an index into CharactersNames, wrapped with % names.Length, so both arrays must keep
        // equal lengths.
        loop.CharacterModels = loop.CharactersNames.Select(name => Child(name, prefabs)).ToArray();
        loop.MenuPostFX = Add<PostProcessVolume>("MenuPostFX", null);
        loop.InGamePostFX = Add<PostProcessVolume>("InGamePostFX", null);

        Transform screens = Add<UIScreenManager>("UIScreenManager", null).transform;
        UIMenuItemComponent item = Add<UIMenuItemComponent>("MenuItem", prefabs, typeof(RectTransform));
        ((RectTransform)item.transform).sizeDelta = new Vector2(400, 50);
        // The Text sits on the same object as the UIMenuItemComponent, because Dump looks up the
        // row through text.GetComponent; a Text on a child would print without the selection
        // marker.
        item.ItemText = item.gameObject.AddComponent<Text>();
        // Dump prints "> " in front of a row whose Selected child is active, so this object's
        // activeSelf is what marks the highlighted item.
        item.Selected = Add<Image>("Selected", item.transform, typeof(RectTransform)).gameObject;

        TitleScreen title = Add<TitleScreen>("TitleScreen", screens);
        title.Background = Add<Image>("Background", title.transform, typeof(RectTransform));
        title.Background.color = Color.black;
        title.Video = Add<VideoPlayer>("Video", title.transform);
        title.Video.clip = new VideoClip { name = "Intro", length = 3 };
        title.PressStartText = Label("PressStart", title.transform, "Press Start");
        // Both menus build their rows from the one MenuItem prefab.
        title.Menu = Menu("TitleMenu", title.transform, item.gameObject);
        title.ControlsUI = Child("Controls", title.transform);
        title.CreditsUI = Child("Credits", title.transform);
        title.PressStartClip = Add<AudioSource>("PressStartClip", title.transform);
        title.CowsClips = new[] { Clip("Moo", 1.5f), Clip("LongMoo", 2.5f) };

        CharacterSelectScreen select = Add<CharacterSelectScreen>("CharacterSelectScreen", screens);
        // Labels P1 to P{MaxPlayers}, so PlayerTexts[player.Index] is valid for indexes 0 to
        // MaxPlayers - 1. Each Update, CharacterSelectScreen disables them all, then enables and
        // fills only the active players' labels.
        select.PlayerTexts = Enumerable.Range(1, PlayerManager.MaxPlayers).Select(i => Label("P" + i, select.transform, "")).ToArray();

        HUDScreen hud = Add<HUDScreen>("HUDScreen", screens);
        // The score row is a prefab with three labels: player, character and points.
        HUDScoreComponent score = Add<HUDScoreComponent>("Score", prefabs, typeof(RectTransform));
        score.PlayerText = Label("Player", score.transform, "");
        score.CharacterText = Label("Character", score.transform, "");
        score.ScoreText = Label("Points", score.transform, "");
        hud.ScorePrefab = score.gameObject;
        hud.PausedOverlay = Label("Paused", hud.transform, "Paused").gameObject;

        RoundOverScreen over = Add<RoundOverScreen>("RoundOverScreen", screens);
        // The high score line lives under the prefab root, so only its copies are shown; the
        // winner and title labels are fixed children of the screen.
        over.ScorePrefab = Label("Highscore", prefabs, "").gameObject;
        over.WinnerText = Label("Winner", over.transform, "").gameObject;
        over.HighscoresText = Label("Highscores", over.transform, "Highscores").gameObject;
        over.Menu = Menu("RoundOverMenu", over.transform, item.gameObject);

        // PlayerInputManager shares the object with PlayerManager.
        Add<PlayerManager>("PlayerManager", null).gameObject.AddComponent<PlayerInputManager>();

        SteakTrackManager track = Add<SteakTrackManager>("SteakTrackManager", null);
        track.RootObject = Child("Track", null);
        track.SteakPrefab = SteakPrefab(prefabs);
        // Four steps, with counts 5, 3, 3 and 3 and speeds 6 to 9. Each difficulty named here has
        // exactly one section built below.
        track.TrackProgression = new[]
        {
            new SectionProgression { Difficulty = Difficulty.Initial, Count = 5, Speed = 6 },
            new SectionProgression { Difficulty = Difficulty.Easy, Count = 3, Speed = 7 },
            new SectionProgression { Difficulty = Difficulty.Medium, Count = 3, Speed = 8 },
            new SectionProgression { Difficulty = Difficulty.Hard, Count = 3, Speed = 9 },
        };
        TrackSectionAsset sections = ScriptableObject.CreateInstance<TrackSectionAsset>();
        // One inactive section per difficulty, in the same order as TrackProgression.
        sections.Sections = new[] { Difficulty.Initial, Difficulty.Easy, Difficulty.Medium, Difficulty.Hard }
            .Select(difficulty => Section(prefabs, difficulty)).ToArray();
        track.TrackCollections = new[] { sections };

        OptionsManager options = Add<OptionsManager>("OptionsManager", null);
        // Each mixer starts with UserVolume 0, so Dump's GetFloat finds the parameter and prints
        // "0 dB" until the options change it.
        options.MusicMixer = Mixer("Music");
        options.SoundFxMixer = Mixer("SoundFX");

        Add<HighscoreManager>("HighscoreManager", null);
    }

    /// <summary>A rider: collider, animator with the trick state, skateboard, placeholder character
    /// and its one-shot and looping sounds.</summary>
    private static GameObject SteakPrefab(Transform prefabs)
    {
        SteakCharacterControllerComponent steak = Add<SteakCharacterControllerComponent>("Steak", prefabs);
        steak.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(1, 0.8f);
        // The first AudioSource added is the one GetComponent<AudioSource> returns, since the stub
        // searches components in the order they were added. The looping grind source must
        // therefore come second.
        steak.gameObject.AddComponent<AudioSource>();
        AudioSource grind = steak.gameObject.AddComponent<AudioSource>();
        grind.loop = true;
        grind.clip = Clip("Grind", 1);
        Animator animator = Add<Animator>("Animator", steak.transform);
        // SetTrigger("Trick") takes the animator into Character_Trick at its next Update for 0.5
        // s. After 15 frames of 1/60 s, normalizedTime is 0.25 / 0.5 = 0.5; once 0.5 s has passed,
        // the state hash is back to 0.
        animator.TriggerStates = new[] { new AnimatorTriggerState { Trigger = "Trick", State = "Character_Trick", Length = 0.5f } };
        // The character model sits under the animator object, not directly under the steak.
        steak.CharacterModel = Child("Character", animator.transform);
        steak.SkateboardModel = Add<MeshRenderer>("Skateboard", steak.transform).gameObject;
        steak.JumpSound = Clip("Jump", 0.5f);
        steak.JumpLandSound = Clip("Land", 0.5f);
        steak.TrickSound = Clip("Trick", 0.5f);
        steak.DeathSound = Clip("Death", 1);
        steak.ImpactSound = Clip("Impact", 1);
        return steak.gameObject;
    }

    /// <summary>A section 12.5 wide, from x 0 to 12.5, whose ground top is at y -0.5: flat with a
    /// score pickup above it, a grind rail, fatal blocks in lanes 0 and 2, or a gap with fatal blocks
    /// in lanes 1 and 3.</summary>
    private static TrackSectionInfo Section(Transform prefabs, Difficulty difficulty)
    {
        // Each difficulty gets its own child of the inactive prefab root, named after the
        // difficulty.
        Transform section = Child(difficulty.ToString(), prefabs).transform;
        if (difficulty == Difficulty.Hard)
        {
            // Ground boxes 4.5 wide centred at 2.25 and 10.25 cover x 0 to 4.5 and x 8 to 12.5,
            // leaving a 3.5 wide gap. At y -1 with height 1, their top is at -0.5.
            Box(section, "Ground", AllLanes, 2.25f, -1, 4.5f, 1);
            Box(section, "Ground", AllLanes, 10.25f, -1, 4.5f, 1);
            // The blocks are 1 by 1 centred at y 0, so they rest on the ground top at -0.5. Lane
            // 1's block spans x 0.5 to 1.5 and lane 3's spans x 10.5 to 11.5, both over ground.
            Box(section, "Block", Lane0 + 1, 1, 0, 1, 1).IsFatal = true;
            Box(section, "Block", Lane0 + 3, 11, 0, 1, 1).IsFatal = true;
        }
        else
        {
            // One 12.5 wide box centred at 6.25 covers the whole section from x 0 to 12.5.
            Box(section, "Ground", AllLanes, 6.25f, -1, 12.5f, 1);
        }
        if (difficulty == Difficulty.Initial)
        {
            // The pickup spans y 1 to 2, between 1.5 and 2.5 above the ground top, centred over
            // the section.
            ColliderOptionsComponent pickup = Box(section, "Pickup", AllLanes, 6.25f, 1.5f, 1, 1);
            // A chained assignment: both flags become true.
            pickup.IsTrigger = pickup.AwardScore = true;
            pickup.ScoreBonus = 50;
        }
        if (difficulty == Difficulty.Easy)
        {
            // The rail spans x 3.75 to 8.75 and y -0.5 to 0, lying on the ground top.
            Box(section, "Rail", AllLanes, 6.25f, -0.25f, 5, 0.5f).IsGrindRail = true;
        }
        if (difficulty == Difficulty.Medium)
        {
            // Lane 0's block spans x 3.5 to 4.5 and lane 2's spans x 8.5 to 9.5.
            Box(section, "Block", Lane0, 4, 0, 1, 1).IsFatal = true;
            Box(section, "Block", Lane0 + 2, 9, 0, 1, 1).IsFatal = true;
        }
        // Object is the prefab section itself, still under the inactive root.
        return new TrackSectionInfo { Difficulty = difficulty, Object = section.gameObject };
    }

    /// <summary>
    /// Each track piece is its own object under the section, on the given layer, with its centre at
    /// (x, y) and the given size. The caller sets the returned component's flags.
    /// </summary>
    private static ColliderOptionsComponent Box(Transform section, string name, int layer, float x, float y, float width, float height)
    {
        BoxCollider2D box = Add<BoxCollider2D>(name, section);
        box.gameObject.layer = layer;
        box.transform.localPosition = new Vector3(x, y);
        box.size = new Vector2(width, height);
        return box.gameObject.AddComponent<ColliderOptionsComponent>();
    }

    private static UIMenuComponent Menu(string name, Transform parent, GameObject itemPrefab)
    {
        // The menu gets two AudioSources, one for changing the selection and one for toggling,
        // each with its own clip.
        UIMenuComponent menu = Add<UIMenuComponent>(name, parent, typeof(RectTransform));
        menu.MenuItemPrefab = itemPrefab;
        menu.ChangeMenuClip = menu.gameObject.AddComponent<AudioSource>();
        menu.ChangeMenuClip.clip = Clip("ChangeMenu", 0.3f);
        menu.ToggleClip = menu.gameObject.AddComponent<AudioSource>();
        menu.ToggleClip.clip = Clip("Toggle", 0.2f);
        return menu;
    }

    private static Text Label(string name, Transform parent, string text)
    {
        // The label is made with a RectTransform in place of the plain Transform.
        Text label = Add<Text>(name, parent, typeof(RectTransform));
        label.text = text;
        return label;
    }

    /// <summary>
    /// A blank clip. Its length is the only thing the AudioSource stub uses, stopping a non-looping
    /// source once that many seconds have played.
    /// </summary>
    private static AudioClip Clip(string name, float length) => new AudioClip { name = name, length = length };

    private static AudioMixer Mixer(string name)
    {
        AudioMixer mixer = new AudioMixer { name = name };
        mixer.SetFloat("UserVolume", 0);
        return mixer;
    }

    /// <summary>
    /// The component types go to the GameObject constructor, where RectTransform replaces the
    /// Transform. A null parent leaves the object at the top level.
    /// </summary>
    private static GameObject Child(string name, Transform parent, params System.Type[] components)
    {
        GameObject child = new GameObject(name, components);
        child.transform.SetParent(parent, false);
        return child;
    }

    /// <summary>
    /// Shorthand for a new child holding one component of type T, returning that component.
    /// </summary>
    private static T Add<T>(string name, Transform parent, params System.Type[] components) where T : Component
    {
        return Child(name, parent, components).AddComponent<T>();
    }
}

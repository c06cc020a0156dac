/*
 * Builds the Game scene in code and drives it one frame at a time for a text console. BuildGame
 * creates each object and wires the scripts' fields into one another. It also stores the key
 * objects in the static fields, so Step, Command and Show can reach them. Step moves every ball
 * along its velocity itself and sends the tower's trigger messages when a ball crosses TowerZ,
 * then lets Engine.Frame run the scripts. Command maps a typed word to held input, waiting or a
 * button method, and Show reports the visible state. Start must run before Command or Show, since
 * only BuildGame fills the static fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using EZCameraShake;
using GoogleMobileAds.Api;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part for the Game scene: builds it in code as the scene file would hold it, runs frames,
/// delivers the contacts that the physics engine would and turns typed commands into input and button
/// presses.
/// </summary>
public static class GameHost
{
    /// <summary>
    /// Balls fly along +z from the shoot point to the tower, which stands here.
    /// </summary>
    public const float TowerZ = 20f;
    /// <summary>
    /// Returned for an unknown word, and also when a guard fails: "hold" or "wait" without a
    /// number, or a Game-only command while another scene is active.
    /// </summary>
    public const string Help = "commands: hold S | wait S | obstacle | hint | retry | next | menu | reset | ad | close | play";

    /// <summary>
    /// These fields are reassigned each time the Game scene is built, so after a reload they point
    /// at the new objects. While MainMenu is active they still point at the destroyed ones, which
    /// is why Command guards its uses with inGame.
    /// </summary>
    public static FieldManager field;
    public static BlocksManager blocks;
    public static LoadingBar loadingBar;
    public static AdsManager ads;
    public static PlayerRect player;
    public static WinGame winGame;
    public static CameraShaker cameraShaker;
    public static Cylinder cylinder;
    public static Text goldText;

    /// <summary>
    /// Registers the scenes (0 MainMenu, an empty placeholder; 1 Game) and starts in Game.
    /// </summary>
    public static void Start()
    {
        // Clearing first keeps repeated calls from stacking scenes; the order gives MainMenu build
        // index 0 and Game index 1.
        Engine.scenes.Clear();
        Engine.scenes.Add(("MainMenu", () => { }));
        Engine.scenes.Add(("Game", BuildGame));
        Engine.Load(1);
        // One frame runs before the first Show, so the scripts' Start methods have already run.
        Step();
    }

    static void BuildGame()
    {
        // Templates sit under an inactive object: out of play, found by no tag.
        Transform templates = Add<Transform>("Templates");
        // Instantiate copies each template's own activeSelf, so a clone of a ball made from here
        // starts active once it has no inactive parent.
        templates.gameObject.activeSelf = false;

        Add<TargetFPS>("TargetFPS");
        Add<FPS>("FPS");
        Add<PointsManager>("PointsManager");
        ads = Add<AdsManager>("AdsManager");
        ads.appID = "app-id";
        ads.bannerID = "banner-id";
        ads.interstitialID = "interstitial-id";

        cameraShaker = Add<CameraShaker>("CameraHolder");
        // The camera is a child of the shaker object, so a shake that moves the holder's local
        // position moves the camera with it.
        Add<Transform>("Main Camera", "MainCamera", cameraShaker.transform);
        goldText = Add<Text>("GoldText", "goldtext");
        Add<AudioSource>("DestroyBlockSound", "destroyBlockSound");
        Add<AudioSource>("BallCollisionSound", "ballCollisionSound");

        player = Add<PlayerRect>("ShootImage", "shootimage");
        player.fireInterval = 0.15f;
        player.shootPoint = Add<CircleGizmo>("ShootPoint").transform;
        // With the default rotation the shoot direction is +z. A ball of speed 40 at 30 frames a
        // second moves about 1.33 per frame and so reaches TowerZ in about 15 frames.
        player.shootPoint.position = new Vector3(0, 1, 0);
        player.ball = Ball("ball", templates);
        player.specialBall = Ball("specialball", templates);
        player.specialBall.AddComponent<SpecialBall>();
        // The chained assignment gives the static field and the player's field the same bar.
        loadingBar = player.loadingBar = Add<LoadingBar>("LoadingBar");
        loadingBar.fillStrenght = 3;
        loadingBar.unfillTime = 2;
        loadingBar.myLoadingBar = Add<Image>("Bar", parent: loadingBar.transform);
        loadingBar.myLoadingBar.gameObject.AddComponent<Animator>();
        loadingBar.starImage = Add<Image>("Star", parent: loadingBar.transform);

        Add<Renderer>("Field").gameObject.AddComponent<Field>().colors = new[] { new Color(0.3f, 0.7f, 0.4f, 1), new Color(0.3f, 0.5f, 0.9f, 1), new Color(0.9f, 0.6f, 0.3f, 1) };
        cylinder = Add<Cylinder>("Cylinder");

        field = Add<FieldManager>("FieldManager");
        // Only this object's active state is used here: Show reports it as the hint.
        field.tap_to_shoot_button = new GameObject("TapToShootButton");
        field.fadeSceneImage = Add<Image>("FadeImage").gameObject;
        field.fadeSceneImage.AddComponent<DisableGameObject>();
        var fade = field.fadeSceneImage.AddComponent<Animator>();
        fade.eventTime = 1f;
        fade.eventFunction = "DisableThisExactGameObject";
        field.levelText = Add<Text>("LevelText");

        // One game-over image, wind image and pair of sounds is shared by every obstacle, so Show
        // can read the image from the first arch obstacle.
        var gameOverImage = new GameObject("GameOverImage");
        var shootWindImage = new GameObject("ShootWindImage");
        var gameOverSound = Add<AudioSource>("GameOverSound");
        var hitSound = Add<AudioSource>("ObstacleHitSound");
        // Makes count obstacles named name plus index, for example "arch1.0" to "arch1.2".
        GameObject[] Obstacles(string name, int count, Transform parent) => Enumerable.Range(0, count).Select(i =>
        {
            var obstacle = Add<Renderer>(name + i, parent: parent).gameObject.AddComponent<Obstacle>();
            obstacle.gameOverImage = gameOverImage;
            obstacle.shootWindImage = shootWindImage;
            obstacle.gameOverSound = gameOverSound;
            obstacle.hitSound = hitSound;
            return obstacle.gameObject;
        }).ToArray();
        field.archObsRotator = Add<Animator>("ArchRotator").transform;
        field.archParent1 = Add<Transform>("ArchRing1", parent: field.archObsRotator).gameObject;
        field.archParent2 = Add<Transform>("ArchRing2", parent: field.archObsRotator).gameObject;
        field.archChildren1 = Obstacles("arch1.", 3, field.archParent1.transform);
        field.archChildren2 = Obstacles("arch2.", 3, field.archParent2.transform);
        field.outerObsRotator = Add<Animator>("OuterRotator").transform;
        field.outerObsChildren = Obstacles("outer", 5, field.outerObsRotator);

        blocks = Add<BlocksManager>("BlocksManager");
        // The spawn point and holder are children at local zero, so they share this world position
        // (0, 0, 20).
        blocks.transform.position = new Vector3(0, 0, TowerZ);
        blocks.spawnPoint = Add<Transform>("SpawnPoint", parent: blocks.transform);
        blocks.blocksHolder = Add<Transform>("BlocksHolder", "blocksholder", blocks.transform);
        blocks.spawnSpaceBetweenBlocks = 1;
        blocks.minRandomSize = 10;
        blocks.maxRandomSize = 20;
        var blockMaterial = new Material { color = new Color(1, 1, 1, 1) };
        var deathParticle = Add<Transform>("BlockDeathParticle", parent: templates).gameObject;
        var goldDeathParticle = Add<Transform>("GoldBlockDeathParticle", parent: templates).gameObject;
        blocks.blockPrefab = new[] { "Block", "RoundBlock" }.Select(name =>
        {
            var renderer = Add<Renderer>(name, "block", templates);
            renderer.sharedMaterial = blockMaterial;
            // The template hides itself as well as its parent, so block clones also start hidden,
            // unlike ball clones.
            renderer.gameObject.activeSelf = false;
            var block = renderer.gameObject.AddComponent<Block>();
            block.deathParticlePrefab = deathParticle;
            block.goldDeathPrefab = goldDeathParticle;
            Add<TextMeshPro>("HitPoints", parent: renderer.transform);
            return renderer.gameObject;
        }).ToArray();
        blocks.colorVariants = new[] { new Color32(230, 70, 70, 255), new Color32(70, 150, 230, 255), new Color32(90, 200, 110, 255), new Color32(240, 160, 40, 255),
            new Color32(160, 90, 220, 255), new Color32(40, 200, 200, 255), new Color32(230, 100, 180, 255) };
        winGame = Add<WinGame>("WinMarker");
        winGame.winScreen = new GameObject("WinScreen") { activeSelf = false };
        // The win marker doubles as the fallback target in HitTower.
        blocks.winTransform = winGame.transform;
    }

    /// <summary>
    /// GetComponent comes first because every GameObject is built with a Transform.
    /// Add&lt;Transform&gt; therefore returns that one instead of adding a second.
    /// </summary>
    static T Add<T>(string name, string tag = "Untagged", Transform parent = null) where T : Component, new()
    {
        var gameObject = new GameObject(name) { tag = tag };
        gameObject.transform.parent = parent;
        return gameObject.GetComponent<T>() ?? gameObject.AddComponent<T>();
    }

    static GameObject Ball(string tag, Transform templates)
    {
        // The tag equals the name, which lets Balls find the clones, whose names gain "(Clone)".
        var ball = Add<Rigidbody>(tag, tag, templates);
        ball.constraints = RigidbodyConstraints.FreezeRotation;
        ball.gameObject.AddComponent<Collider>();
        ball.gameObject.AddComponent<BallMovement>().speed = 40;
        ball.gameObject.AddComponent<BallSkin>().balls = Enumerable.Range(0, 3).Select(i => Add<Transform>("skin" + i, parent: ball.transform).gameObject).ToArray();
        return ball.gameObject;
    }

    /// <summary>
    /// One frame: the balls move and touch what they reach, then the engine runs the scripts.
    /// </summary>
    public static void Step()
    {
        // Balls returns a finished list, so destroying a ball inside the loop does not disturb the
        // iteration.
        foreach (var ball in Balls())
        {
            float before = ball.transform.position.z;
            ball.transform.position += ball.GetComponent<Rigidbody>().velocity * Time.deltaTime;
            float after = ball.transform.position.z;
            // The test needs a crossing from below TowerZ, so each ball hits the tower at most
            // once on its way out; for example, a step from 18.67 to 20.0 counts.
            if (before < TowerZ && after >= TowerZ) HitTower(ball.GetComponent<Collider>());
            // A ball more than 10 past the tower, or one that has come back past z -20, is
            // removed.
            if (after > TowerZ + 10 || after < -20) UnityEngine.Object.Destroy(ball);
        }
        // Scripts run after the movement, so balls fired during this frame's Update only start
        // moving on the next Step.
        Engine.Frame();
    }

    public static void Run(float seconds)
    {
        // The 1e-4 margin keeps float drift in Time.time from adding an extra frame: "wait 1" at
        // 30 frames a second runs 30 Steps. Zero or negative seconds run none.
        for (float end = Time.time + seconds - 1e-4f; Time.time < end;) Step();
    }

    /// <summary>
    /// The activeInHierarchy check leaves out the two templates, which carry the same tags under
    /// the inactive Templates object.
    /// </summary>
    public static List<GameObject> Balls() => Engine.objects.Where(o => o.activeInHierarchy && (o.tag == "ball" || o.tag == "specialball")).ToList();

    /// <summary>
    /// The active blocks, lowest first.
    /// </summary>
    public static IEnumerable<Transform> Tower() =>
        blocks.blocksHolder.Cast<Transform>().Where(t => t.gameObject.activeInHierarchy && t.GetComponent<Block>() != null).OrderBy(t => t.position.y);

    /// <summary>
    /// The ball enters the tower's trigger, then the lowest block at or above the hit line (the first
    /// block's height), or the win marker when none is left there, then leaves the trigger.
    /// </summary>
    static void HitTower(Collider ball)
    {
        blocks.gameObject.SendMessage("OnTriggerEnter", ball);
        // With the spawn point at y 0 and spacing 1, the line is 0.99. A block at y 1 therefore
        // counts despite rounding, while anything lower is passed over.
        float hitLine = blocks.spawnPoint.position.y + blocks.spawnSpaceBetweenBlocks - 0.01f;
        Transform target = Tower().FirstOrDefault(t => t.position.y >= hitLine) ?? blocks.winTransform;
        // If an earlier message hid or destroyed the ball, the later messages are skipped.
        if (ball.gameObject.activeInHierarchy) target.gameObject.SendMessage("OnTriggerEnter", ball);
        if (ball.gameObject.activeInHierarchy) blocks.gameObject.SendMessage("OnTriggerExit", ball);
    }

    /// <summary>
    /// The oldest ball flying to the tower collides with the first active arch obstacle, then leaves the
    /// cylinder on its way back.
    /// </summary>
    static string HitObstacle()
    {
        // Engine.objects keeps creation order, so the first match is the oldest ball; a positive z
        // velocity means it is still flying toward the tower.
        var ball = Balls().FirstOrDefault(b => b.GetComponent<Rigidbody>().velocity.z > 0);
        var obstacle = field.archChildren1.Concat(field.archChildren2).FirstOrDefault(o => o.activeInHierarchy);
        // The same note covers both a missing ball and the case where no arch obstacle is active.
        if (ball == null || obstacle == null) return "no ball in flight\n";
        obstacle.SendMessage("OnCollisionEnter", new Collision(ball.GetComponent<Collider>()));
        cylinder.gameObject.SendMessage("OnTriggerExit", ball.GetComponent<Collider>());
        return "";
    }

    /// <summary>
    /// Runs one command and tells what the screen then shows, or the list of commands.
    /// </summary>
    public static string Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A missing second word gives null, so TryParse fails. The invariant culture means the
        // decimal separator is always a dot, as in "hold 0.5".
        bool timed = float.TryParse(words.ElementAtOrDefault(1), NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds);
        bool inGame = SceneManager.GetActiveScene().name == "Game";
        string note = "";
        switch (words.FirstOrDefault())
        {
            case "hold" when timed:
                // Held for the whole run and released after it, so shooting stops when the command
                // ends.
                Input.mouseHeld = true;
                Run(seconds);
                Input.mouseHeld = false;
                break;
            case "wait" when timed: Run(seconds); break;
            case "obstacle" when inGame: note = HitObstacle(); break;
            case "hint" when inGame: Press(field.DisableTapToShootButton); break;
            case "retry" when inGame: Press(field.ReloadTheSameScene); break;
            case "next" when inGame: Press(field.ReloadScene); break;
            case "menu" when inGame: Press(field.LoadMainMenu); break;
            case "reset" when inGame: Press(field.SetLevelToOne); break;
            case "ad" when inGame: Press(ads.ShowInterstitial); break;
            case "close" when inGame: Press(InterstitialAd.last.Close); break;
            // Unguarded, so this also works from MainMenu, where the other scene commands fall
            // through to Help.
            case "play": Press(() => SceneManager.LoadScene("Game")); break;
            default: return Help;
        }
        return note + Show();
    }

    /// <summary>
    /// A button press, then two frames: a scene load takes effect at the end of the first, Start runs in
    /// the second.
    /// </summary>
    static void Press(Action button)
    {
        // Without the second Step, a freshly loaded scene would be reported before its scripts'
        // Start methods had run.
        button();
        Step();
        Step();
    }

    static string Shown(GameObject gameObject) => gameObject.activeInHierarchy ? "shown" : "hidden";

    public static string Show()
    {
        var screen = new StringBuilder("scene: " + SceneManager.GetActiveScene().name);
        if (SceneManager.GetActiveScene().name == "Game")
        {
            var obstacles = field.archChildren1.Concat(field.archChildren2).Concat(field.outerObsChildren).Where(o => o.activeInHierarchy).Select(o => o.name);
            // Hit points per block, lowest first, with "G" marking blocks tagged goldBlock.
            var tower = Tower().Select(t => t.GetComponent<Block>().hitPoints + (t.tag == "goldBlock" ? "G" : ""));
            var interstitial = InterstitialAd.last;
            screen.Append($"\n{field.levelText.text} | gold: {goldText.text} | tap-to-shoot hint: {Shown(field.tap_to_shoot_button)} | fade: {Shown(field.fadeSceneImage)}");
            screen.Append($"\ntower: holder y {blocks.blocksHolder.position.y:0.0}, blocks {string.Join(" ", tower)}, marker y {blocks.winTransform.position.y:0.0}");
            screen.Append($"\nobstacles: {string.Join(" ", obstacles)} | arch speed {field.archObsRotator.GetComponent<Animator>().speed:0.00}, outer {field.outerObsRotator.GetComponent<Animator>().speed:0.00}");
            screen.Append($"\npower bar: {loadingBar.myLoadingBar.fillAmount:0.00}, star {Shown(loadingBar.starImage.gameObject)}, animation {(loadingBar.myLoadingBar.GetComponent<Animator>().enabled ? "on" : "off")}");
            screen.Append($"\nshoot image: {Shown(player.gameObject)} | game over: {Shown(field.archChildren1[0].GetComponent<Obstacle>().gameOverImage)} | win: {Shown(winGame.winScreen)}");
            screen.Append($"\nads: banner {BannerView.last.position} loaded {BannerView.last.loaded} | interstitial loaded {interstitial.loaded}, showing {interstitial.showing}, shown {interstitial.shown}, destroyed {interstitial.destroyed}");
            screen.Append($"\nFPS: {GUI.label} | gizmos: {string.Join("; ", Gizmos.drawn)}");
            screen.Append($"\ncamera offset: {cameraShaker.transform.localPosition}");
            // Single throws unless exactly one skin child of each ball is active.
            screen.Append($"\nballs in flight: {string.Join(" ", Balls().Select(b => b.tag + "(" + b.GetComponent<BallSkin>().balls.Single(s => s.activeSelf).name + ")"))}");
        }
        screen.Append($"\nsounds: {string.Join(" ", AudioSource.played)}");
        // Clearing the list after each report means every report lists only the sounds played
        // since the previous one.
        AudioSource.played.Clear();
        return screen.ToString();
    }
}

// The engine's part of the game: builds the four scenes in code, with the objects and values that
// the engine's scene files would hold, and registers them under their names.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Floor and walls sit on layer 8, so the player's masks are 1 &lt;&lt; 8 = 256.
    /// </summary>
    const int groundLayer = 8;

    public static void Register()
    {
        // Each builder runs inside Engine.Step when a load of that name is pending. Instructions
        // and Credits share one builder.
        SceneManager.builders["Title"] = Title;
        SceneManager.builders["Instructions"] = Menu;
        SceneManager.builders["Credits"] = Menu;
        SceneManager.builders["Game"] = Game;
    }

    static void Title()
    {
        var menu = new GameObject("Menu").AddComponent<MainMenuScript>();
        menu.GameScreen = "Game";
        menu.Instructions = "Instructions";
        menu.Credits = "Credits";
        menu.recordTime = Label("recordTime");
        menu.BGM = Sound("BGM");
        menu.switchSound = Sound("switchSound");
        // The title sets a new current event system each time it loads; the old one goes with the
        // previous scene's objects.
        EventSystem.current = new GameObject("EventSystem").AddComponent<EventSystem>();
        // The buttons are bare objects: Host.Click maps their names to menu methods, and Find
        // locates them by name.
        foreach (var button in new[] { "Start", "Instructions", "Credits", "Quit" })
            new GameObject(button);
        // Start is selected when the title opens.
        EventSystem.current.SetSelectedGameObject(GameObject.Find("Start"));
    }

    static void Menu()
    {
        var menu = new GameObject("Menu").AddComponent<OtherMenuScript>();
        menu.MainScene = "Title";
        menu.BGM = Sound("BGM");
        menu.switchSound = Sound("switchSound");
    }

    static void Game()
    {
        // The floor's top is at -4.5, and the walls' inner faces are at -7.5 and 7.5, so a
        // 0.5-wide body stops at x 7.24 on the right.
        foreach (var (name, x, y, width, height) in new[] { ("Floor", 0, -5, 20, 1), ("LeftWall", -8, 0, 1, 20), ("RightWall", 8, 0, 1, 20) })
            Box(Place(name, x, y), width, height).gameObject.layer = groundLayer;

        // With a body height of 1, the bottom is at -4.49, one 0.01 gap above the floor's top, so
        // the player starts at rest.
        var sonic = Place("Player", 0, -3.99f);
        sonic.tag = "Player";
        sonic.AddComponent<Rigidbody2D>();
        Box(sonic, 0.5f, 1);
        sonic.AddComponent<Animator>();
        sonic.AddComponent<SpriteRenderer>();
        var player = sonic.AddComponent<PlayerController>();
        player.topSpeed = 3;
        player.acceleration = 0.065f;
        player.jumpForce = 5;
        player.move = "Horizontal";
        player.whatWhenGrounded = player.whatWhenJumped = 1 << groundLayer;
        // Sensors just past the body's edges, reaching past the stand-in's stopping gap.
        player.groundCheckPoint = Place("groundCheckPoint", 0, -0.52f, sonic).transform;
        player.groundCheckArea = new Vector2(0.4f, 0.04f);
        player.LeftPoint = Place("LeftPoint", -0.27f, 0, sonic).transform;
        player.LeftArea = new Vector2(0.04f, 0.8f);
        player.RightPoint = Place("RightPoint", 0.27f, 0, sonic).transform;
        player.RightArea = new Vector2(0.04f, 0.8f);
        player.TopPoint = Place("TopPoint", 0, 0.52f, sonic).transform;
        player.TopArea = new Vector2(0.4f, 0.04f);
        // This trigger box spans -0.65 to -0.35 below the player's centre. Machines span -4.5 to
        // -3.9, so the two overlap only when they also line up in x.
        var feet = Place("generatorCollider", 0, -0.5f, sonic);
        feet.tag = "GeneratorCollider";
        Box(feet, 0.6f, 0.3f, true);
        player.generatorCollider = feet.transform;
        player.JumpSound = Sound("JumpSound");
        player.splashSound = Sound("splashSound");
        player.drownSound = Sound("drownSound");

        // The water object sits at -5; with the offset, its trigger box spans -15 to -5.
        var water = Place("Water", 0, -5);
        water.tag = "Water";
        // The box's top edge is the water level.
        Box(water, 20, 10, true).offset = new Vector2(0, -5);
        var waterController = water.AddComponent<WaterController>();
        waterController.Sonic = sonic;

        // The template lies under an inactive parent, so its scripts never run and Find cannot see
        // it. Copies made by Instantiate have no parent and run.
        var explosion = Place("Explosion", 0, 0, new GameObject("Prefabs"));
        explosion.transform.parent.gameObject.SetActive(false);
        explosion.AddComponent<AnimationAutoDestroy>();
        explosion.AddComponent<Animator>();
        // All six machines share these two sound objects.
        var createSound = Sound("createSound");
        var destroySound = Sound("destroySound");
        // The machines sit in pairs out from the centre, leaving x 0, where the player starts,
        // free; index 3 is the one at 1.5.
        float[] machineXs = { -5.5f, -3.5f, -1.5f, 1.5f, 3.5f, 5.5f };
        waterController.generators = new GameObject[machineXs.Length];
        for (int i = 0; i < machineXs.Length; i++)
        {
            var machine = waterController.generators[i] = Place("Machine" + i, machineXs[i], -4.2f);
            var generator = machine.AddComponent<GeneratorController>();
            generator.Sonic = sonic;
            generator.water = water;
            generator.explosion = explosion;
            generator.createSound = createSound;
            generator.destroySound = destroySound;
            // With no gravity and zero velocity, the body never moves. Its only box is a trigger,
            // so Move has no walls to check.
            machine.AddComponent<Rigidbody2D>().gravityScale = 0;
            Box(machine, 0.6f, 0.6f, true);
            // Physics here works only with BoxCollider2D, so this collider plays no part in
            // movement or triggers.
            machine.AddComponent<PolygonCollider2D>();
            machine.AddComponent<Animator>();
        }

        var manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.Sonic = sonic;
        manager.water = water;
        manager.Results = new GameObject("Results");
        // Its labels are children, so they stay inactive with it and Status leaves them out until
        // the results are shown.
        manager.Results.SetActive(false);
        var results = manager.Results.transform;
        manager.yourTimeText = Label("yourTimeText", results);
        manager.recordTimeMessage = Label("recordTimeMessage", results, "RECORD TIME:");
        manager.recordTimeText = Label("recordTimeText", results);
        manager.newRecord = Label("newRecord", results, "NEW RECORD!");
        manager.timeText = Label("timeText");
        // The air display is a TextMesh, not a UI Text, so Status lists it in its own loop.
        manager.airText = new GameObject("airText");
        manager.airText.AddComponent<TextMesh>();
        manager.airText.AddComponent<MeshRenderer>();
        manager.normalBGM = Sound("normalBGM");
        manager.drowningBGM = Sound("drowningBGM");
        manager.resultsBGM = Sound("resultsBGM");
        manager.titleScene = "Title";
    }

    static GameObject Place(string name, float x, float y, GameObject parent = null)
    {
        var placed = new GameObject(name);
        // With no parent, the local position is also the world position.
        placed.transform.parent = parent?.transform;
        placed.transform.localPosition = new Vector3(x, y);
        return placed;
    }

    static BoxCollider2D Box(GameObject owner, float width, float height, bool trigger = false)
    {
        var box = owner.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        // A box is solid unless trigger is set, and solid boxes stop bodies in Move.
        box.isTrigger = trigger;
        return box;
    }

    static Text Label(string name, Transform parent = null, string text = "")
    {
        var label = new GameObject(name).AddComponent<Text>();
        // With no parent, the label is a root and is removed when the scene changes.
        label.transform.parent = parent;
        label.text = text;
        return label;
    }

    static AudioSource Sound(string name) => new GameObject(name).AddComponent<AudioSource>();
}

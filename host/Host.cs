// The engine's part of the game: loads the title scene, runs frames of 0.02 s from commands typed on
// standard input, and prints one status line after each command.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
    /// <summary>
    /// Length of every frame, in seconds: both Start and each count in a command step by it.
    /// </summary>
    public const float Frame = 0.02f;
    public static bool quit;

    /// <summary>
    /// Application.Quit raises quitting, which sets the flag; Main then stops reading after
    /// printing the current status.
    /// </summary>
    static Host() => Application.quitting += () => quit = true;

    public static void Main()
    {
        Start();
        Console.WriteLine(Status());
        // The loop ends at end of input or once quit is set, and prints one status line after each
        // command.
        for (string line; !quit && (line = Console.ReadLine()) != null;)
        {
            try
            {
                Run(line);
            }
            catch (Exception e)
            {
                // A failed command, such as a non-numeric count or a name that is not found, is
                // reported, and the loop goes on.
                Console.WriteLine("cannot do that here: " + (e.InnerException ?? e).Message);
            }
            Console.WriteLine(Status());
        }
    }

    /// <summary>Registers the scenes and loads the title, up to its first frame.</summary>
    public static void Start()
    {
        Scenes.Register();
        // LoadScene only queues the title. The first step builds it at the end of the frame, and
        // the second runs its scripts' Start and then their first Update.
        SceneManager.LoadScene("Title");
        Engine.Step(Frame);
        Engine.Step(Frame);
    }

    /// <summary>`N [left|right] [space|up|joystick]`, `select NAME`, `submit` or `click [NAME]`.</summary>
    public static void Run(string line)
    {
        // Repeated spaces give no empty words, and a blank line gives no words at all and returns.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case null:
                return;
            case "select":
                Select(words[1]);
                return;
            case "submit":
                // With nothing selected, button.name throws, and Main reports the error.
                Click(EventSystem.current.currentSelectedGameObject);
                return;
            case "click":
                // The button stays down only until the next Engine.Step clears it, so the menu's
                // scripts see it in the next frame.
                Input.mouseButtonsDown.Add(0);
                // Select and Click act at once, with no frame stepped; with no name, the selection
                // is cleared.
                var button = Select(words.ElementAtOrDefault(1));
                if (button)
                    Click(button);
                return;
        }
        // The axis keeps this value after the command ends; select, submit and click do not change
        // it.
        Input.axes["Horizontal"] = words.Contains("left") ? -1 : words.Contains("right") ? 1 : 0;
        KeyCode? key = words.Contains("space") ? KeyCode.Space : words.Contains("up") ? KeyCode.UpArrow
            : words.Contains("joystick") ? KeyCode.JoystickButton0 : null;
        // For "3 right space", Horizontal is 1 for all three frames, but Space is down only in the
        // first, because Step clears keys each frame.
        for (int frame = int.Parse(words[0]); frame > 0; frame--)
        {
            if (key is KeyCode pressed)
                Input.keysDown.Add(pressed);
            key = null;
            Engine.Step(Frame);
        }
    }

    // Moves the selection to a button (none for empty space) and runs the menu's highlight.
    static GameObject Select(string name)
    {
        // GameObject.Find sees only active objects, so an unknown or hidden name selects nothing
        // and skips the highlight.
        var button = name == null ? null : GameObject.Find(name);
        EventSystem.current.SetSelectedGameObject(button);
        if (button)
            GameObject.Find("Menu").SendMessage("OnHighlight");
        return button;
    }

    /// <summary>
    /// The button's name picks the menu method. Any other name sends an empty method name, which
    /// matches no method.
    /// </summary>
    static void Click(GameObject button) => GameObject.Find("Menu").SendMessage(button.name switch
    {
        "Start" => "StartGame",
        "Instructions" => "CheckInstructions",
        "Credits" => "CheckCredits",
        "Quit" => "QuitGame",
        _ => "",
    });

    public static string Status()
    {
        // The line starts with the scene name, and every part is joined by " | ".
        var parts = new List<string> { SceneManager.activeScene };
        foreach (Text text in Object.FindObjectsOfType(typeof(Text)))
            if (text.gameObject.activeInHierarchy)
                parts.Add($"{text.gameObject.name}={text.text}" + (text.color == default ? "" : $" ({text.color})"));
        foreach (TextMesh text in Object.FindObjectsOfType(typeof(TextMesh)))
            if (text.gameObject.activeInHierarchy)
                parts.Add($"{text.gameObject.name}={text.text}");
        if (SceneManager.activeScene == "Title")
            parts.Add("selected=" + EventSystem.current.currentSelectedGameObject?.name);
        if (SceneManager.activeScene == "Game")
        {
            var sonic = GameObject.Find("Player");
            var player = sonic.GetComponent<PlayerController>();
            var anim = sonic.GetComponent<Animator>();
            // The cast to Vector2 prints the position with two decimals.
            parts.Add($"player {(Vector2)sonic.transform.position} velocity {sonic.GetComponent<Rigidbody2D>().velocity} air {player.air:0.00}"
                + (sonic.GetComponent<SpriteRenderer>().flipX ? " facing left" : " facing right")
                + Flags((player.isGrounded, "grounded"), (player.touchingLeft, "touchingLeft"), (player.touchingRight, "touchingRight"),
                    (player.touchingTop, "touchingTop"), (anim.GetBool("Jumped"), "Jumped"), (anim.GetBool("Drowned"), "Drowned")));
            var water = GameObject.Find("Water").GetComponent<WaterController>();
            parts.Add($"water {water.waterLevel:0.000}" + Flags((water.isSinking, "sinking")));
            parts.Add($"machines {water.generatorCount}/{water.generatorThreshold} "
                + string.Join(",", water.generators.Select(g => g.GetComponent<GeneratorController>().isDestroyed ? "down" : "up")));
            // The inactive explosion template is found too, so only active copies are counted.
            parts.Add("explosions " + Object.FindObjectsOfType(typeof(AnimationAutoDestroy)).Count(e => ((Component)e).gameObject.activeInHierarchy));
        }
        return string.Join(" | ", parts);
    }

    /// <summary>
    /// Joins the names of the true flags, each after a space: (true, "a"), (false, "b") gives " a".
    /// </summary>
    static string Flags(params (bool on, string name)[] flags) => string.Concat(flags.Where(f => f.on).Select(f => " " + f.name));
}

// Plain stand-in for the Unity engine's frame loop, 2D physics, scene loading and UI selection:
// only what the game's scripts and the host call.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<(Object target, float due)> destroys = new();
        internal static float time;

        /// <summary>One frame: physics, Start where due, Update, destroys that are due, a pending
        /// scene load; then the frame's key and mouse presses are cleared.</summary>
        public static void Step(float deltaTime)
        {
            time += deltaTime;
            Time.deltaTime = deltaTime;
            Time.timeSinceLevelLoad += deltaTime;
            Physics2D.Simulate(deltaTime);

            var behaviours = objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (var behaviour in behaviours.Where(b => !b.started))
                if (Running(behaviour))
                {
                    behaviour.started = true;
                    behaviour.Receive("Start");
                }
            foreach (var behaviour in behaviours)
                if (Running(behaviour) && behaviour.started)
                    behaviour.Receive("Update");

            // A little slack, so that a delay of whole frames is not lost to rounding.
            foreach (var due in destroys.Where(d => d.due <= time + 0.0001f).ToList())
            {
                destroys.Remove(due);
                Remove(due.target);
            }

            if (SceneManager.pending is string scene)
            {
                SceneManager.pending = null;
                foreach (var root in objects.Where(o => o.transform.parent == null && !o.kept).ToList())
                    Remove(root);
                Time.timeSinceLevelLoad = 0;
                SceneManager.activeScene = scene;
                SceneManager.builders[scene]();
            }

            Input.keysDown.Clear();
            Input.mouseButtonsDown.Clear();
        }

        static bool Running(MonoBehaviour behaviour) =>
            behaviour && behaviour.enabled && behaviour.gameObject.activeInHierarchy;

        static void Remove(Object target)
        {
            if (target is Component component)
            {
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                return;
            }
            foreach (var gone in objects.Where(o => Below(o.transform, (GameObject)target)).ToList())
            {
                gone.destroyed = true;
                gone.components.ForEach(c => c.destroyed = true);
                objects.Remove(gone);
            }
        }

        static bool Below(Transform transform, GameObject root) =>
            transform != null && (transform.gameObject == root || Below(transform.parent, root));
    }

    public static class Physics2D
    {
        // A body stops this far short of a collider, so that touching boxes do not count as overlapping.
        const float gap = 0.01f;
        static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new();

        static IEnumerable<BoxCollider2D> Boxes() => Engine.objects.Where(o => o.activeInHierarchy)
            .SelectMany(o => o.components.OfType<BoxCollider2D>()).Where(b => b.enabled);

        static Vector2 Center(BoxCollider2D box) => box.transform.position + box.offset;

        static bool Overlap(Vector2 a, Vector2 sizeA, Vector2 b, Vector2 sizeB) =>
            Math.Abs(a.x - b.x) * 2 < sizeA.x + sizeB.x && Math.Abs(a.y - b.y) * 2 < sizeA.y + sizeB.y;

        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask) =>
            Boxes().FirstOrDefault(b => (layerMask & 1 << b.gameObject.layer) != 0 && Overlap(point, size, Center(b), b.size));

        public static void Simulate(float step)
        {
            foreach (var body in Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Rigidbody2D>()).ToList())
            {
                body.velocity.y -= 9.81f * body.gravityScale * step;
                Move(body, 0, step);
                Move(body, 1, step);
            }

            var boxes = Boxes().ToList();
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                    if ((boxes[i].isTrigger || boxes[j].isTrigger) && boxes[i].gameObject != boxes[j].gameObject
                        && Overlap(Center(boxes[i]), boxes[i].size, Center(boxes[j]), boxes[j].size))
                        now.Add((boxes[i], boxes[j]));
            foreach (var pair in now)
            {
                if (!touching.Contains(pair))
                    Send("OnTriggerEnter2D", pair);
                Send("OnTriggerStay2D", pair);
            }
            foreach (var pair in touching.Except(now))
                Send("OnTriggerExit2D", pair);
            touching = now;
        }

        // Moves a body along one axis (0 for x, 1 for y); a body with a solid box of its own stops at
        // the edge of any other solid box.
        static void Move(Rigidbody2D body, int axis, float step)
        {
            Vector2 position = body.transform.position;
            float velocity = body.velocity[axis];
            position[axis] += velocity * step;
            var own = body.GetComponent<BoxCollider2D>();
            var walls = own is { enabled: true, isTrigger: false } ? Boxes().Where(b => !b.isTrigger && b.gameObject != body.gameObject) : [];
            foreach (var wall in walls)
            {
                // Coming within the gap counts as reaching the edge, so that a body at rest stays still.
                var reaching = own.size;
                reaching[axis] += 2 * gap;
                if (!Overlap((Vector3)position + own.offset, reaching, Center(wall), wall.size))
                    continue;
                float reach = (own.size[axis] + wall.size[axis]) / 2 + gap;
                position[axis] = Center(wall)[axis] - own.offset[axis] + (velocity > 0 ? -reach : reach);
                body.velocity[axis] = 0;
            }
            body.transform.position = position;
        }

        static void Send(string message, (BoxCollider2D a, BoxCollider2D b) pair)
        {
            if (pair.a.gameObject)
                pair.a.gameObject.SendMessage(message, pair.b);
            if (pair.b.gameObject)
                pair.b.gameObject.SendMessage(message, pair.a);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scenes in the build: a builder for each name, registered by the host.</summary>
        public static readonly Dictionary<string, Action> builders = new();
        public static string activeScene;
        internal static string pending;

        public static void LoadScene(string sceneName) => pending = sceneName;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }
}

// Plain stand-in for the Unity engine's built-in components: only the members that the game's
// scripts and the host call. Nothing is drawn; a sound prints a line naming its object.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new();

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.GetValueOrDefault(name) is true;
        public void SetFloat(string name, float value) => parameters[name] = value;
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Stays true until Stop is called, unlike Unity, where it turns false once a clip has
        /// finished.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("sound: " + gameObject.name);
        }

        public void Stop()
        {
            if (isPlaying)
                Console.WriteLine("sound stops: " + gameObject.name);
            isPlaying = false;
        }
    }

    public class Renderer : Component
    {
        public string sortingLayerName;
    }

    public class SpriteRenderer : Renderer
    {
        public bool flipX;
    }

    public class MeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public Vector2 position => transform.position;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size, offset;
    }

    public class PolygonCollider2D : Collider2D { }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
        public Color color;
    }
}

// Stand-in for the Unity engine's 2D physics objects (state only: nothing is simulated, the host
// reports contacts with SendMessage), UI (Image, Text, Font, Sprite), rendering and media
// components (SpriteRenderer, Animator, AudioSource, AudioClip) and pointer events. Not Unity's code.
using System;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        bool sleeping;
        public Vector2 velocity;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public float gravityScale = 1;
        public void Sleep() { sleeping = true; }
        public void WakeUp() { sleeping = false; }
        public bool IsSleeping() { return sleeping; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class PolygonCollider2D : Collider2D { }

    public class BoxCollider2D : Collider2D { }

    public struct ContactPoint2D
    {
        public Vector2 relativeVelocity;
    }

    /// <summary>A contact the host reports: the other object and the relative velocity of the hit.</summary>
    public class Collision2D
    {
        public GameObject gameObject { get; }
        public Transform transform { get { return gameObject.transform; } }
        public ContactPoint2D[] contacts { get; }
        public Collision2D(GameObject other, Vector2 relativeVelocity)
        {
            gameObject = other;
            contacts = new[] { new ContactPoint2D { relativeVelocity = relativeVelocity } };
        }
    }

    public class Sprite : Object
    {
        public Bounds bounds { get; }
        public Vector2 pixelSize { get; }
        /// <summary>A blank sprite of the given size in pixels, at 100 pixels a unit.</summary>
        public Sprite(string name, float width, float height)
        {
            this.name = name;
            pixelSize = new Vector2(width, height);
            bounds = new Bounds(Vector3.zero, new Vector3(width / 100f, height / 100f, 0));
        }
    }

    public class Font : Object
    {
        public Font(string name) { this.name = name; }
    }

    public class AudioClip : Object
    {
        public float length { get; }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class Animator : Behaviour
    {
        public string playing;
        public void Play(string stateName) { playing = stateName; }
    }

    /// <summary>Plays nothing aloud; it is playing from Play until Stop, or until its clip's length has passed unless it loops.</summary>
    public class AudioSource : Behaviour
    {
        double startedAt = -1;
        public AudioClip clip;
        public bool loop;
        public void Play() { startedAt = Time.time; }
        public void Stop() { startedAt = -1; }
        public bool isPlaying
        {
            get { return startedAt >= 0 && clip != null && (loop || Time.time - startedAt < clip.length); }
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
        public void SetNativeSize()
        {
            if (sprite != null) rectTransform.sizeDelta = sprite.pixelSize;
        }
    }

    public class Text : Graphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
        public float lineSpacing = 1;
    }

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }

    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
}

// The host's hands in a scene: what the physics engine and the animation timelines would report
// (contacts, animation events) and a look-up of the running objects. No game logic lives here.
using Spine.Unity;
using UnityEngine;

namespace Host
{
    public static class Play
    {
        public static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

        /// <summary>who's trigger meets the named object's collider.</summary>
        public static void Touch(Component who, string other) { Send(who, "OnTriggerEnter2D", other); }
        public static void Stay(Component who, string other) { Send(who, "OnTriggerStay2D", other); }
        public static void Leave(Component who, string other) { Send(who, "OnTriggerExit2D", other); }

        static void Send(Component who, string message, string other)
        {
            who.SendMessage(message, GameObject.Find(other).GetComponent<Collider2D>());
        }

        /// <summary>who hits the named object at the given upward relative speed.</summary>
        public static void Hit(Component who, string other, float speed = 0f, string message = "OnCollisionEnter2D")
        {
            who.SendMessage(message, new Collision2D(GameObject.Find(other), new Vector2(0, speed)));
        }

        /// <summary>The current animation's timeline reaches the named event.</summary>
        public static void Event(SkeletonAnimation animation, string name) { animation.state.Raise(name); }
    }
}

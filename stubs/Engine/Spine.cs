// Stand-in for the Spine runtime for Unity: SkeletonAnimation with its AnimationState, track entries
// and events. Timelines are art and do not run here; the host raises an event on the current
// animation with AnimationState.Raise. Not Spine's code.
using UnityEngine;

namespace Spine
{
    public class EventData
    {
        readonly string name;
        public EventData(string name) { this.name = name; }
        public override string ToString() { return name; }
    }

    public class Event
    {
        public EventData Data { get; }
        public Event(EventData data) { Data = data; }
    }

    public class TrackEntry
    {
        readonly string animation;
        public TrackEntry(string animation) { this.animation = animation; }
        public bool Loop { get; set; }
        public override string ToString() { return animation; }
    }

    public class AnimationState
    {
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);
        public event TrackEntryEventDelegate Event;
        public TrackEntry Current { get; private set; }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return Current = new TrackEntry(animationName) { Loop = loop };
        }

        /// <summary>The host's call: the current animation's timeline reached the named event.</summary>
        public void Raise(string eventName)
        {
            Event?.Invoke(Current, new Event(new EventData(eventName)));
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        string animationName;
        public bool loop;
        public float timeScale = 1;
        public Spine.AnimationState state { get; private set; } = new Spine.AnimationState();

        /// <summary>Starts the named animation; naming the one already playing changes nothing.</summary>
        public string AnimationName
        {
            get { return animationName; }
            set
            {
                if (value == animationName) return;
                animationName = value;
                if (!string.IsNullOrEmpty(value)) state.SetAnimation(0, value, loop);
            }
        }

        internal override void AfterCopy()
        {
            state = new Spine.AnimationState();
            if (!string.IsNullOrEmpty(animationName)) state.SetAnimation(0, animationName, loop);
        }
    }
}

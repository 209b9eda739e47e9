// Stand-in for the Spine runtime (AnimationState, TrackEntry, SkeletonAnimation, SkeletonGraphic): only what the game calls.
using UnityEngine;

namespace Spine
{
    public class TrackEntry { }

    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    /// <summary>The art has no length: a non-looping animation completes on its owner's next Update; a looping one never.</summary>
    public class AnimationState
    {
        TrackEntry mPending;

        public event TrackEntryDelegate Complete;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry();
            mPending = loop ? null : entry;
            return entry;
        }

        internal void Tick()
        {
            var entry = mPending;
            if (entry == null) return;
            mPending = null;
            Complete?.Invoke(entry);
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        readonly Spine.AnimationState mState = new Spine.AnimationState();
        public Spine.AnimationState state => mState;
        void Update() => state.Tick();
    }

    public class SkeletonGraphic : MonoBehaviour
    {
        public float timeScale = 1;
        readonly Spine.AnimationState mState = new Spine.AnimationState();
        public Spine.AnimationState AnimationState => mState;
        void Update() => AnimationState.Tick();
    }
}

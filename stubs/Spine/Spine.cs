// Stand-in for Spine's Unity runtime, a renderer: plain. An animation set on the state plays for
// its length (AnimationLength seconds of game time, with the animation's time scale) and then
// raises Complete; a looping one raises it at the end of each loop.
using System;
using UnityEngine;

/// <summary>Skeleton art: a blank.</summary>
public class SkeletonDataAsset : UnityEngine.Object
{
}

public class SkeletonAnimation : MonoBehaviour
{
    public SkeletonDataAsset skeletonDataAsset;
    public float timeScale = 1f;

    [NonSerialized]
    Spine.AnimationState animationState;

    public Spine.AnimationState state
    {
        get { return animationState ?? (animationState = new Spine.AnimationState()); }
    }

    /// <summary>Rebuilds the skeleton from its data asset: a new state.</summary>
    public void Reset()
    {
        animationState = new Spine.AnimationState();
    }

    void Update()
    {
        state.Update(Time.deltaTime * timeScale);
    }
}

namespace Spine
{
    public class TrackEntry
    {
        internal bool loop;
        internal float time;
        internal int loops;
    }

    public class AnimationState
    {
        public const float AnimationLength = 1f;

        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        public event CompleteDelegate Complete;

        readonly System.Collections.Generic.Dictionary<int, TrackEntry> tracks = new System.Collections.Generic.Dictionary<int, TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry { loop = loop };
            tracks[trackIndex] = entry;
            return entry;
        }

        internal void Update(float delta)
        {
            foreach (var pair in new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, TrackEntry>>(tracks))
            {
                var e = pair.Value;
                e.time += delta;
                if (e.time < AnimationLength * (e.loops + 1)) continue;
                e.loops++;
                if (!e.loop && tracks.TryGetValue(pair.Key, out var current) && current == e) tracks.Remove(pair.Key);
                Complete?.Invoke(this, pair.Key, e.loops);
            }
        }
    }
}

namespace Spine.Unity
{
    /// <summary>The game only imports this namespace.</summary>
    public static class SpineUnityNamespace
    {
    }
}

// Stand-in for the Spine runtime (namespace Spine, spine-unity 3.6): AnimationState and TrackEntry, Skeleton,
// SkeletonData, Skin and Attachment. No skeleton data ships, so every animation lasts one fixed time
// (AnimationState.AnimationDuration); a TrackEntry's Complete fires when its animation has played, and at the
// end of each loop for a looping one. The skeleton answers a slot index for any slot name, and its data a
// skin for any skin name; skins and attachments are plain containers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Attachment
    {
        public Attachment(string name) { Name = name; }

        public string Name { get; }

        // What it is drawn with, once remapped onto a sprite (AttachmentTools).
        internal Sprite sprite;
        internal Material material;

        internal Attachment Copy() => new Attachment(Name) { sprite = sprite, material = material };
    }

    public class Skin
    {
        private readonly Dictionary<(int slot, string name), Attachment> attachments = new Dictionary<(int, string), Attachment>();

        // Set on a skin of the skeleton's data: every slot has its setup attachment there.
        internal bool holdsSetupAttachments;

        public Skin(string name) { Name = name; }

        public string Name { get; }

        public ICollection<Attachment> Attachments => attachments.Values;

        public void AddAttachment(int slotIndex, string name, Attachment attachment) => attachments[(slotIndex, name)] = attachment;

        public Attachment GetAttachment(int slotIndex, string name)
        {
            if (attachments.TryGetValue((slotIndex, name), out var a)) return a;
            if (!holdsSetupAttachments) return null;
            return attachments[(slotIndex, name)] = new Attachment(name);
        }

        public void Clear() => attachments.Clear();

        internal IEnumerable<KeyValuePair<(int slot, string name), Attachment>> Entries => attachments;
    }

    public class SkeletonData
    {
        private readonly Dictionary<string, int> slots = new Dictionary<string, int>();
        private readonly Dictionary<string, Skin> skins = new Dictionary<string, Skin>();

        // Slots are numbered in the order they are first asked for.
        internal int SlotIndex(string slotName)
        {
            if (!slots.TryGetValue(slotName, out var index)) slots[slotName] = index = slots.Count;
            return index;
        }

        public Skin FindSkin(string skinName)
        {
            if (skinName == null) return null;
            if (!skins.TryGetValue(skinName, out var skin))
                skins[skinName] = skin = new Skin(skinName) { holdsSetupAttachments = true };
            return skin;
        }
    }

    public class Skeleton
    {
        public Skeleton(SkeletonData data) { Data = data; }

        public SkeletonData Data { get; }

        public Skin Skin { get; set; }

        public int FindSlotIndex(string slotName) => Data.SlotIndex(slotName);

        // No bones or slots are posed here.
        public void SetSlotsToSetupPose() { }
    }

    public class TrackEntry
    {
        internal TrackEntry(int trackIndex, string animationName, bool loop)
        {
            TrackIndex = trackIndex;
            AnimationName = animationName;
            Loop = loop;
        }

        public int TrackIndex { get; }
        public string AnimationName { get; }
        public bool Loop { get; }

        // Seconds played of the animation.
        public float TrackTime { get; set; }

        public event AnimationState.TrackEntryDelegate Complete;

        internal bool completedOnce;

        internal void OnComplete() => Complete?.Invoke(this);

        public override string ToString() => AnimationName;
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        // Every animation's length, in seconds of the component's time.
        public const float AnimationDuration = 1f;

        private readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry(trackIndex, animationName, loop);
            while (tracks.Count <= trackIndex) tracks.Add(null);
            tracks[trackIndex] = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex) => trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null;

        public void ClearTrack(int trackIndex)
        {
            if (trackIndex >= 0 && trackIndex < tracks.Count) tracks[trackIndex] = null;
        }

        // Poses the skeleton for the current animations; answers whether there was any to apply.
        public bool Apply(Skeleton skeleton)
        {
            foreach (var e in tracks) if (e != null) return true;
            return false;
        }

        // Plays every track on by `delta` seconds, firing Complete at the end of an animation (each loop's end
        // for a looping one). A Complete handler may set a new animation on the track; the old one then stops.
        internal void Update(float delta)
        {
            if (delta <= 0f) return;
            var current = tracks.ToArray();
            for (int i = 0; i < current.Length; i++)
            {
                var entry = current[i];
                if (entry == null || GetCurrent(i) != entry) continue;
                float before = entry.TrackTime;
                entry.TrackTime = before + delta;
                if (entry.Loop)
                {
                    int endsBefore = (int)Math.Floor(before / AnimationDuration);
                    int endsNow = (int)Math.Floor(entry.TrackTime / AnimationDuration);
                    for (int n = endsBefore; n < endsNow && GetCurrent(i) == entry; n++) entry.OnComplete();
                }
                else if (!entry.completedOnce && entry.TrackTime >= AnimationDuration)
                {
                    entry.completedOnce = true;
                    entry.OnComplete();
                }
            }
        }
    }
}

// Stand-in for DOTween's static API and its updater (DG.Tweening.DOTween): Sequence, Kill by target or id,
// KillAll and TweensById. On first use it makes a hidden "[DOTween]" object, kept across scenes, whose Update
// (called by the engine each frame) advances every playing tween: by Time.deltaTime, or by the unscaled frame
// time for a tween with SetUpdate(true). A tween whose target was destroyed is killed silently; an exception
// in a callback is reported as the engine reports one in a script, and the tweens play on.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> playing = new List<Tween>();
        private static DOTweenUpdater updater;

        public static Sequence Sequence()
        {
            var s = new Sequence();
            Add(s);
            return s;
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in playing.ToArray())
            {
                if (!t.active || !(Equals(t.id, targetOrId) || (t.target != null && ReferenceEquals(t.target, targetOrId)))) continue;
                KillTween(t, complete);
                n++;
            }
            return n;
        }

        public static int KillAll(bool complete = false)
        {
            int n = 0;
            foreach (var t in playing.ToArray())
            {
                if (!t.active) continue;
                KillTween(t, complete);
                n++;
            }
            return n;
        }

        // The playing tweens with this id, or null when there is none.
        public static List<Tween> TweensById(object id, bool playingOnly = false)
        {
            var found = playing.Where(t => t.active && Equals(t.id, id)).ToList();
            return found.Count > 0 ? found : null;
        }

        // ---- the updater ----

        internal static void Add(Tween t)
        {
            if (updater == null)
            {
                var go = new GameObject("[DOTween]");
                updater = go.AddComponent<DOTweenUpdater>();
                UnityEngine.Object.DontDestroyOnLoad(go);
            }
            playing.Add(t);
        }

        // A tween appended to a Sequence is played by it from then on.
        internal static void Adopt(Tween t) => playing.Remove(t);

        internal static void KillTween(Tween t, bool complete)
        {
            if (!t.active) return;
            if (complete)
            {
                try { t.Complete(); }
                catch (Exception e) { Report(e); }
            }
            Deactivate(t);
            playing.Remove(t);
        }

        private static void Deactivate(Tween t)
        {
            t.active = false;
            if (t is Sequence s) foreach (var nested in s.Nested()) Deactivate(nested);
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Report(e); }
        }

        private static void Report(Exception e)
        {
            var text = $"Exception in a DOTween callback: {e.GetType().Name}: {e.Message}\n{e.StackTrace}";
            EngineHost.Log?.Invoke(text);
        }

        internal static void Update()
        {
            float scaled = Time.deltaTime, unscaled = Time.unscaledDeltaTime;
            foreach (var t in playing.ToArray())
            {
                if (!t.active || t.parent != null) continue;
                bool done;
                t.elapsed += t.isIndependentUpdate ? unscaled : scaled;
                try { done = t.Goto(t.elapsed); }
                catch (Exception e) { Report(e); done = true; }
                if (done) { Deactivate(t); playing.Remove(t); }
            }
        }

        // The updater went away (the engine was reset): its tweens go with it.
        internal static void Clear(DOTweenUpdater from)
        {
            if (!ReferenceEquals(from, updater)) return;
            foreach (var t in playing) Deactivate(t);
            playing.Clear();
            updater = null;
        }
    }

    internal sealed class DOTweenUpdater : MonoBehaviour
    {
        private void Update() => DOTween.Update();
        private void OnDestroy() => DOTween.Clear(this);
    }
}

// Stand-in for spine-unity 3.6 (Spine.Unity): SkeletonRenderer, SkeletonAnimation and SkeletonGraphic, and the
// assets SkeletonDataAsset and AtlasAsset; and its AttachmentTools module (Spine.Unity.Modules.AttachmentTools).
// A SkeletonAnimation has its skeleton data asset (one atlas with one material), its Skeleton and its
// AnimationState from the moment it is made, and plays its starting animation (AnimationName) when it wakes;
// a SkeletonGraphic has its AnimationState. Each one's own Update plays its state on by Time.deltaTime (times
// timeScale for SkeletonAnimation). Nothing is drawn.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public class AtlasAsset : ScriptableObject
    {
        public Material[] materials;
    }

    public class SkeletonDataAsset : ScriptableObject
    {
        public AtlasAsset[] atlasAssets;

        [NonSerialized] private SkeletonData skeletonData;

        internal SkeletonData GetSkeletonData() => skeletonData ??= new SkeletonData();

        // An asset as the Spine importer makes one: an atlas whose page is drawn with one material.
        internal static SkeletonDataAsset CreateDefault(string name) => new SkeletonDataAsset
        {
            name = name,
            atlasAssets = new[] { new AtlasAsset { name = name + "_Atlas", materials = new[] { new Material { name = name + "_Material" } } } },
        };
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset = SkeletonDataAsset.CreateDefault("SkeletonData");

        // Made from the data asset; a copy made by Instantiate makes its own.
        [NonSerialized] public Skeleton skeleton;

        public SkeletonRenderer() { Initialize(); }

        public Skeleton Skeleton
        {
            get { Initialize(); return skeleton; }
        }

        internal void Initialize()
        {
            if (skeletonDataAsset == null) return;
            var data = skeletonDataAsset.GetSkeletonData();
            if (skeleton == null || skeleton.Data != data) skeleton = new Skeleton(data);
        }

        private void Awake() => Initialize();
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        // A copy made by Instantiate gets a fresh state, as in spine-unity.
        [NonSerialized] public AnimationState state = new AnimationState();

        public float timeScale = 1f;

        // The starting animation, as set in Unity's inspector (the host sets it on the objects it builds):
        // played on track 0 when the component wakes, looping if `loop`.
        [SerializeField] private string _animationName;
        public bool loop;

        public AnimationState AnimationState => state;

        public string AnimationName
        {
            get => _animationName;
            set
            {
                if (value == _animationName) return;
                _animationName = value;
                if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
                else state.SetAnimation(0, value, loop);
            }
        }

        private void Awake()
        {
            Initialize();
            if (!string.IsNullOrEmpty(_animationName) && state.GetCurrent(0) == null) state.SetAnimation(0, _animationName, loop);
        }

        private void Update() => state?.Update(Time.deltaTime * timeScale);
    }

    public class SkeletonGraphic : MaskableGraphic
    {
        [NonSerialized] private AnimationState state = new AnimationState();

        public AnimationState AnimationState => state;

        private void Update() => state.Update(Time.deltaTime);
    }
}

namespace Spine.Unity.Modules.AttachmentTools
{
    public static class AttachmentCloneExtensions
    {
        // A copy of the attachment drawn with the sprite and the material.
        public static Attachment GetRemappedClone(this Attachment o, Sprite sprite, Material sourceMaterial,
            bool premultiplyAlpha = true, bool cloneMeshAsLinked = true, bool useOriginalRegionSize = false)
        {
            var clone = o.Copy();
            clone.sprite = sprite;
            clone.material = sourceMaterial;
            return clone;
        }
    }

    public static class AtlasUtilities
    {
        // A new skin holding copies of the skin's attachments, all drawn from one new atlas page (a texture of
        // maxAtlasSize square) with a copy of the material.
        public static Skin GetRepackedSkin(this Skin o, string newName, Material materialPropertySource,
            out Material outputMaterial, out Texture2D outputTexture, int maxAtlasSize = 1024, int padding = 2,
            TextureFormat textureFormat = TextureFormat.RGBA32, bool mipmaps = false, bool useOriginalNonrenderables = true)
        {
            outputTexture = new Texture2D(maxAtlasSize, maxAtlasSize, textureFormat, mipmaps) { name = newName };
            outputMaterial = new Material(materialPropertySource) { name = newName };
            var skin = new Skin(newName);
            foreach (var entry in o.Entries)
            {
                var copy = entry.Value.Copy();
                copy.material = outputMaterial;
                skin.AddAttachment(entry.Key.slot, entry.Key.name, copy);
            }
            return skin;
        }
    }
}

// Stand-in for the TriLib model importer: the import settings. They are kept as set; of them the
// stand-in applies Scale (to the loaded model's root) and GenerateMeshColliders (on a glTF file's
// mesh nodes), since it builds no animations or lights.
using System.Collections.Generic;
using UnityEngine;

namespace TriLib
{
    public enum MaterialTransparencyMode
    {
        Unlit
    }

    public enum AssetAdvancedPropertyClassNames
    {
        FbxMaxSmoothingAngle,
        TangentSmoothingAngle
    }

    public class AssetAdvancedConfig
    {
        public AssetAdvancedPropertyClassNames Key;
        public float FloatValue;

        public static AssetAdvancedConfig CreateConfig(AssetAdvancedPropertyClassNames key, float value)
            => new AssetAdvancedConfig { Key = key, FloatValue = value };
    }

    public class AssetLoaderOptions : ScriptableObject
    {
        public bool GenerateMeshColliders;
        public bool AddAssetUnloader;
        public bool AutoPlayAnimations;
        public MaterialTransparencyMode MaterialTransparencyMode;
        public bool UseOriginalPositionRotationAndScale;
        public bool Use32BitsIndexFormat;
        public List<AssetAdvancedConfig> AdvancedConfigs = new List<AssetAdvancedConfig>();
        public bool DontLoadAnimations;
        public bool DontApplyAnimations;
        public bool DontLoadLights;
        public WrapMode AnimationWrapMode;

        /// <summary>The loaded model's root is scaled by this.</summary>
        public float Scale = 1f;

        public static AssetLoaderOptions CreateInstance() => CreateInstance<AssetLoaderOptions>();
    }
}

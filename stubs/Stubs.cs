// Stand-ins for the host the plug-in runs in: the Unity engine, the BepInEx loader, the R2API library, the game and
// its generated hooks. Each keeps what it is given and finds what it is asked for. The asset bundle is read from the
// placeholder listing in src/raiden: one asset a line, its type, its name and, for a material, its texture.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using RoR2;
using UnityEngine;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Makes a memberwise copy, so a copied GameObject shares its component list with the
        /// original, unlike Unity, which copies the object with its components and children.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)original.Clone();

        protected virtual Object Clone() => (Object)MemberwiseClone();
    }

    public class Component : Object
    {
        public GameObject gameObject;
    }

    public class MonoBehaviour : Component
    {
    }

    public class Renderer : Component
    {
    }

    public class Texture : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class Mesh : Object
    {
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            // Only Awake is invoked here, whereas Unity would also call OnEnable on an active
            // object and Start before its first update.
            typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }

        /// <summary>
        /// Searches only this object's own components and ignores includeInactive, as the stub has
        /// no child objects.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive) => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => components.OfType<T>().FirstOrDefault();
    }

    public struct Color
    {
        public float r, g, b, a;

        public static Color white = new Color { r = 1f, g = 1f, b = 1f, a = 1f };
        public static Color cyan = new Color { g = 1f, b = 1f, a = 1f };
    }

    public class Material : Object
    {
        private Dictionary<string, object> properties = new Dictionary<string, object>();

        public void SetColor(string name, Color value) => properties[name] = value;

        public void SetTexture(string name, Texture value) => properties[name] = value;

        public void SetFloat(string name, float value) => properties[name] = value;

        public Texture GetTexture(string name) => properties.TryGetValue(name, out object value) ? value as Texture : null;

        protected override Object Clone()
        {
            Material copy = (Material)base.Clone();
            copy.properties = new Dictionary<string, object>(properties);
            return copy;
        }
    }

    public class AssetBundle : Object
    {
        private readonly List<Object> assets = new List<Object>();

        /// <summary>
        /// Reads a text listing rather than Unity's binary bundle format, and a material's texture
        /// is found only if its line comes earlier.
        /// </summary>
        public static AssetBundle LoadFromStream(Stream stream)
        {
            AssetBundle bundle = new AssetBundle();
            StreamReader reader = new StreamReader(stream);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string[] parts = line.Split(' ');
                Object asset = (Object)Activator.CreateInstance(Type.GetType("UnityEngine." + parts[0]));
                asset.name = parts[1];
                (asset as Material)?.SetTexture("_MainTex", bundle.LoadAsset<Texture>(parts[2]));
                bundle.assets.Add(asset);
            }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object => assets.OfType<T>().FirstOrDefault(asset => asset.name == name);
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>
        /// Only paths put into the dictionary resolve, and BodyCatalog.Init puts in just the
        /// Commando body, while Unity searches every Resources folder.
        /// </summary>
        public static T Load<T>(string path) where T : Object => assets.TryGetValue(path, out Object asset) ? asset as T : null;
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        On
    }
}

namespace BepInEx
{
    public class BaseUnityPlugin : MonoBehaviour
    {
    }

    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
        }
    }

    public class BepInDependency : Attribute
    {
        public enum DependencyFlags
        {
            HardDependency
        }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags)
        {
        }
    }
}

namespace R2API
{
    public static class R2API
    {
        public const string PluginGUID = "R2API";
    }

    public static class PrefabAPI
    {
    }

    public static class SurvivorAPI
    {
    }

    public static class ResourcesAPI
    {
    }

    public class AssetBundleResourcesProvider
    {
        public AssetBundleResourcesProvider(string modPrefix, AssetBundle bundle)
        {
        }
    }

    public static class LoadoutAPI
    {
        public class SkinDefInfo
        {
            public Sprite Icon;
            public string Name;
            public string NameToken;
            public GameObject RootObject;
            public SkinDef[] BaseSkins;
            public string UnlockableName;
            public SkinDef.GameObjectActivation[] GameObjectActivations;
            public CharacterModel.RendererInfo[] RendererInfos;
            public SkinDef.MeshReplacement[] MeshReplacements;
            public SkinDef.ProjectileGhostReplacement[] ProjectileGhostReplacements;
            public SkinDef.MinionSkinReplacement[] MinionSkinReplacements;
        }

        public static SkinDef CreateNewSkinDef(SkinDefInfo skin)
        {
            SkinDef skinDef = new SkinDef();
            foreach (FieldInfo field in typeof(SkinDefInfo).GetFields())
            {
                typeof(SkinDef).GetField(field.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase).SetValue(skinDef, field.GetValue(skin));
            }
            return skinDef;
        }
    }
}

namespace R2API.Utils
{
    public class R2APISubmoduleDependency : Attribute
    {
        public R2APISubmoduleDependency(params string[] submoduleName)
        {
        }
    }

    public static class Reflection
    {
        private const BindingFlags StaticField = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static T GetFieldValue<T>(Type staticType, string fieldName) => (T)staticType.GetField(fieldName, StaticField).GetValue(null);

        public static void SetFieldValue<T>(Type staticType, string fieldName, T value) => staticType.GetField(fieldName, StaticField).SetValue(null, value);
    }
}

namespace RoR2
{
    public enum SurvivorIndex
    {
        Commando,
        Merc
    }

    public class SurvivorDef
    {
        public GameObject bodyPrefab;
    }

    public class CharacterModel : MonoBehaviour
    {
        public RendererInfo[] baseRendererInfos;

        public struct RendererInfo
        {
            public Material defaultMaterial;
            public ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
            public Renderer renderer;
        }
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins;
    }

    public class SkinDef : UnityEngine.Object
    {
        public Sprite icon;
        public string nameToken;
        public GameObject rootObject;
        public SkinDef[] baseSkins;
        public string unlockableName;
        public GameObjectActivation[] gameObjectActivations;
        public CharacterModel.RendererInfo[] rendererInfos;
        public MeshReplacement[] meshReplacements;
        public ProjectileGhostReplacement[] projectileGhostReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;

        public struct GameObjectActivation
        {
        }

        public struct MeshReplacement
        {
            public Mesh mesh;
            public Renderer renderer;
        }

        public struct ProjectileGhostReplacement
        {
        }

        public struct MinionSkinReplacement
        {
        }
    }

    public static class BodyCatalog
    {
        internal static GameObject[] bodyPrefabs;
        private static SkinDef[][] skins;

        public static void Init()
        {
            // Builds just two bodies, five renderers each with its own material and one skin
            // holding only a name, where the game loads every body prefab.
            bodyPrefabs = new GameObject[] { MakeBody("CommandoBody"), MakeBody("MercBody") };
            Resources.assets["Prefabs/CharacterBodies/CommandoBody"] = bodyPrefabs[0];
            skins = bodyPrefabs.Select(body => body.GetComponentInChildren<ModelSkinController>().skins).ToArray();
        }

        public static int FindBodyIndex(GameObject bodyPrefab) => Array.IndexOf(bodyPrefabs, bodyPrefab);

        public static SkinDef[] GetBodySkins(int bodyIndex) => skins[bodyIndex];

        private static GameObject MakeBody(string name)
        {
            GameObject body = new GameObject { name = name };
            body.AddComponent<CharacterModel>().baseRendererInfos = Enumerable.Range(0, 5)
                .Select(index => new CharacterModel.RendererInfo { renderer = body.AddComponent<Renderer>(), defaultMaterial = new Material { name = name + index } })
                .ToArray();
            body.AddComponent<ModelSkinController>().skins = new SkinDef[] { new SkinDef { name = name + "Default" } };
            return body;
        }
    }

    public static class SurvivorCatalog
    {
        private static SurvivorDef[] survivorDefs;

        public static SurvivorDef GetSurvivorDef(SurvivorIndex survivorIndex) => survivorDefs[(int)survivorIndex];

        public static void Init() => On.RoR2.SurvivorCatalog.Run(() => survivorDefs = BodyCatalog.bodyPrefabs.Select(body => new SurvivorDef { bodyPrefab = body }).ToArray());
    }
}

namespace On.RoR2
{
    public static class SurvivorCatalog
    {
        public delegate void orig_Init();
        public delegate void hook_Init(orig_Init orig);

        public static event hook_Init Init;

        // The last hook added runs first, and its orig calls the one added before it.
        internal static void Run(orig_Init orig)
        {
            foreach (hook_Init hook in Init?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                orig_Init inner = orig;
                orig = () => hook(inner);
            }
            orig();
        }
    }
}

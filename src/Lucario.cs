/*
 * Adds an extra skin to the Merc survivor, built from an asset bundle embedded in the plugin
 * assembly. Awake loads the bundle into static fields, then hooks SurvivorCatalog.Init so AddSkin
 * runs only after the game has filled the survivor catalog. AddSkin clones a stock material,
 * builds a skin definition and appends it to Merc's ModelSkinController. The new skin array is
 * then written into BodyCatalog's private skins field through reflection.
 */
using BepInEx;
using R2API;
using R2API.Utils;
using RoR2;
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Rendering;

namespace Raiden
{
    [R2APISubmoduleDependency(nameof(PrefabAPI), nameof(LoadoutAPI), nameof(SurvivorAPI), nameof(ResourcesAPI))]
    [BepInDependency(R2API.R2API.PluginGUID, BepInDependency.DependencyFlags.HardDependency)]
    [BepInPlugin("com.Garterio.RaidenMerc", "Raiden", "1.0.1")]
    public class Lucario : BaseUnityPlugin
    {
        public static AssetBundle MainAssetBundle = null;
        public static AssetBundleResourcesProvider Provider;
        private void Awake()
        {
            // The bundle is static, so this check loads it once even if Awake runs again.
            if (MainAssetBundle == null)
            {
                // The resource name must match the embedded bundle's manifest name, or the stream
                // is null and the bundle fails to load.
                using (var assetStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Raiden.raiden"))
                {
                    MainAssetBundle = AssetBundle.LoadFromStream(assetStream);
                    Provider = new AssetBundleResourcesProvider("@Raiden", MainAssetBundle);
                }
            }

            // The handler calls orig first so the Merc definition and its body prefab exist before
            // AddSkin reads them.
            On.RoR2.SurvivorCatalog.Init += (orig) =>
            {
                orig();

                AddSkin();
            };
        }

        private void AddSkin()
        {
            SurvivorDef merc = SurvivorCatalog.GetSurvivorDef(SurvivorIndex.Merc);
            GameObject bodyPrefab = merc.bodyPrefab;
            // Passing true includes inactive renderers, so the indices used below count every
            // renderer under the prefab in hierarchy order; indices 3 and 4 must exist.
            Renderer[] rend = bodyPrefab.GetComponentsInChildren<Renderer>(true);
            ModelSkinController skinController = bodyPrefab.GetComponentInChildren<ModelSkinController>();

            // Instantiate gives a separate copy of Commando's first material, so the game's shader
            // is reused without changing Commando's own material; only the texture and a few
            // properties are then replaced.
            Material mat = UnityEngine.Object.Instantiate<Material>(Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<CharacterModel>().baseRendererInfos[0].defaultMaterial);
            mat.SetColor("_Color", Color.white);
            mat.SetTexture("_MainTex", MainAssetBundle.LoadAsset<Material>("body").GetTexture("_MainTex"));
            mat.SetColor("_EmColor", Color.cyan);
            mat.SetFloat("_EmPower", 0f);
            mat.SetFloat("_NormalStrength", 1f);
            Material mat2 = UnityEngine.Object.Instantiate<Material>(Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<CharacterModel>().baseRendererInfos[0].defaultMaterial);
            mat2.SetColor("_Color", Color.white);
            mat2.SetTexture("_MainTex", MainAssetBundle.LoadAsset<Material>("hair").GetTexture("_MainTex"));
            mat2.SetColor("_EmColor", Color.cyan);
            mat2.SetFloat("_EmPower", 0f);
            mat2.SetFloat("_NormalStrength", 1f);

            LoadoutAPI.SkinDefInfo skinDefInfo = new LoadoutAPI.SkinDefInfo
            {
                Icon = MainAssetBundle.LoadAsset<Sprite>("portrait"),
                Name = "Raiden",
                NameToken = "Raiden",
                RootObject = skinController.gameObject,
                BaseSkins = new SkinDef[]
                {
                    skinController.skins[0]
                },
                UnlockableName = "",
                GameObjectActivations = new SkinDef.GameObjectActivation[]
                {
                },
                RendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo{
                        // The same renderer also gets the "Raiden" mesh below, so mesh and
                        // material change together on one renderer.
                        defaultMaterial = mat,
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = rend[3]
                    },
                    new CharacterModel.RendererInfo{
                        defaultMaterial = MainAssetBundle.LoadAsset<Material>("hair"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = rend[4]
                    }
                },
                MeshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement{
                        mesh = MainAssetBundle.LoadAsset<Mesh>("Raiden"),
                        renderer = rend[3]
                    },
                    new SkinDef.MeshReplacement{
                        mesh = MainAssetBundle.LoadAsset<Mesh>("hair"),
                        renderer = rend[4]
                    }
                },
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[]
                {
                },
                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[]
                {
                }
            };

            // Array.Resize builds a longer array and reassigns the field; with two existing skins
            // the new one lands at index 2.
            Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
            skinController.skins[skinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(skinDefInfo);

            // BodyCatalog still holds the old, shorter array after the resize, so its per-body
            // entry is replaced with the new one, indexed by Merc's body index.
            SkinDef[][] allSkins = Reflection.GetFieldValue<SkinDef[][]>(typeof(BodyCatalog), "skins");
            allSkins[BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            Reflection.SetFieldValue(typeof(BodyCatalog), "skins", allSkins);
        }
    }
}

/*
 * Adds a Lucario component, whose Awake the stub AddComponent runs, before the catalogs
 * initialize, then prints each Mercenary skin and, for each renderer info, its renderer index,
 * texture and mesh.
 */
#:project src/Raiden.csproj
// The start: the loader's part, the game's catalogs, then the Mercenary's skins as BodyCatalog offers them.
using System;
using System.Linq;
using Raiden;
using RoR2;
using UnityEngine;

new GameObject().AddComponent<Lucario>();
BodyCatalog.Init();
SurvivorCatalog.Init();

GameObject merc = SurvivorCatalog.GetSurvivorDef(SurvivorIndex.Merc).bodyPrefab;
Renderer[] renderers = merc.GetComponentsInChildren<Renderer>(true);
foreach (SkinDef skin in BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex(merc)))
{
    Console.WriteLine($"{skin.name}: base {skin.baseSkins?[0].name}, icon {skin.icon?.name}");
    foreach (CharacterModel.RendererInfo info in skin.rendererInfos ?? Array.Empty<CharacterModel.RendererInfo>())
    {
        // When no replacement matches, FirstOrDefault gives a default struct, so mesh is null and
        // prints blank.
        Mesh mesh = skin.meshReplacements.FirstOrDefault(replacement => replacement.renderer == info.renderer).mesh;
        // IndexOf gives -1 for a renderer that is not on the Merc prefab.
        Console.WriteLine($"  renderer {Array.IndexOf(renderers, info.renderer)}: texture {info.defaultMaterial.GetTexture("_MainTex")?.name}, mesh {mesh?.name}");
    }
}

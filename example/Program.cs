// The start: the host's part. BepInEx's chainloader adds the plugin to a GameObject, then the game
// initialises its body catalog and loads the English strings.
using System;
using System.Linq;
using RoR2;
using TriffHuntress;
using UnityEngine;

new GameObject("BepInEx_Manager").AddComponent<TriffHuntressPlugin>();
BodyCatalog.Init();
var english = Language.GetOrCreateLanguage("en");
english.LoadStrings();

var huntress = BodyCatalog.FindBodyPrefab("HuntressBody");
foreach (var skin in BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(huntress)])
{
    Console.WriteLine($"{skin.name}: {english.GetString(skin.nameToken)}");
    foreach (var (info, replacement) in skin.rendererInfos.Zip(skin.meshReplacements))
        Console.WriteLine($"  {info.renderer.gameObject.name}: material {info.defaultMaterial.name}, shader {info.defaultMaterial.shader.name}, mesh {replacement.mesh.name}");
}

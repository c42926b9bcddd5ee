using System;
using System.IO;
using System.Linq;
using RoR2;
using TriffHuntress;
using UnityEngine;
using Xunit;

// The game's state is static, so the plugin's tests share this one class and run in turn.
public class TriffHuntressPluginTests
{
    // Starts the plugin as the start does: BepInEx adds it to a GameObject, then the catalog is built.
    private static void Start(Action initCatalog)
    {
        // A fresh ResourceAvailability drops callbacks queued by earlier tests. The old one is
        // already available, so it would run new callbacks at once, before this catalog exists.
        BodyCatalog.availability = new ResourceAvailability();
        new GameObject("BepInEx_Manager").AddComponent<TriffHuntressPlugin>();
        // Every catalog build ends in SetBodyPrefabs, whose MakeAvailable runs the queued
        // callbacks.
        initCatalog();
    }

    [Fact]
    public void SkinNamesAreSetEachTimeALanguageLoadsItsStrings()
    {
        Start(BodyCatalog.Init);
        var english = Language.GetOrCreateLanguage("en");

        // Two loads, because each load clears the table, so the names must be set again every
        // time.
        for (var load = 0; load < 2; load++)
        {
            english.SetStringByToken("LEFT_FROM_LAST_LOAD", "stale");
            english.LoadStrings();
            // The stale token comes back as itself, which shows the load cleared the table before
            // the names below were read.
            Assert.Equal("LEFT_FROM_LAST_LOAD", english.GetString("LEFT_FROM_LAST_LOAD"));
            Assert.Equal("Triff", english.GetString("VELTETRA_SKIN_TRIFFHUNTRESSSKINBASE_NAME"));
            Assert.Equal("Vye", english.GetString("VELTETRA_SKIN_TRIFFHUNTRESSSKINALT_NAME"));
        }
    }

    [Fact]
    public void HuntressGetsBothSkinsAfterHerDefault()
    {
        Start(BodyCatalog.Init);

        var body = BodyCatalog.FindBodyPrefab("HuntressBody");
        var model = body.GetComponent<ModelLocator>().modelTransform.gameObject;
        var skins = model.GetComponent<ModelSkinController>().skins;
        // Index 10 is HuntressMesh: the model has no renderer of its own, so the list is parts 0
        // to 10 in order.
        var bodyMesh = model.GetComponentsInChildren<Renderer>(true)[10];
        Assert.Equal(new[] { "skinHuntressDefault", "TriffHuntressSkinBase", "TriffHuntressSkinAlt" }, skins.Select(skin => skin.name));
        // The test requires the catalog's entry to be the very same array the controller holds,
        // not a copy.
        Assert.Same(skins, BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(body)]);
        foreach (var (skin, token) in skins.Skip(1).Zip(new[] { "VELTETRA_SKIN_TRIFFHUNTRESSSKINBASE_NAME", "VELTETRA_SKIN_TRIFFHUNTRESSSKINALT_NAME" }))
        {
            Assert.Equal(token, skin.nameToken);
            Assert.Equal(new[] { skins[0] }, skin.baseSkins);
            Assert.Equal(skin.name + "Icon", skin.icon.name);
            var rendererInfo = Assert.Single(skin.rendererInfos);
            Assert.Same(bodyMesh, rendererInfo.renderer);
            Assert.Equal(skin.name + "Mat", rendererInfo.defaultMaterial.name);
            // Shader.Find caches by name, so Same holds only for a shader found under this exact
            // name.
            Assert.Same(Shader.Find("Hopoo Games/Deferred/Standard"), rendererInfo.defaultMaterial.shader);
            var meshReplacement = Assert.Single(skin.meshReplacements);
            Assert.Same(bodyMesh, meshReplacement.renderer);
            Assert.Equal("Cylinder", meshReplacement.mesh.name);
        }
    }

    [Fact]
    public void ASkinThatFailsIsLoggedAndSkinDefAwakeIsRestored()
    {
        var console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            // With no prefabs the catalog has no HuntressBody, so adding either skin must fail.
            Start(() => BodyCatalog.SetBodyPrefabs());
        }
        finally
        {
            Console.SetOut(console);
        }

        Assert.Contains("[Warning:Triff Huntress] Failed to add \"TriffHuntressSkinBase\" skin to \"HuntressBody\"", log.ToString());
        Assert.Contains("[Warning:Triff Huntress] Failed to add \"TriffHuntressSkinAlt\" skin to \"HuntressBody\"", log.ToString());
        Assert.Contains("[Error  :Triff Huntress] System.NullReferenceException", log.ToString());
        // SkinDef's own Awake throws on empty fields, so this throw shows that creating a SkinDef
        // runs that body again after the plugin has finished.
        Assert.Throws<NullReferenceException>(() => ScriptableObject.CreateInstance<SkinDef>());
    }
}

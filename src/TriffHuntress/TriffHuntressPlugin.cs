using BepInEx;
using RoR2;
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using MonoMod.RuntimeDetour;
using System;

namespace TriffHuntress
{
    [BepInPlugin("com.Veltetra.TriffHuntress", "Triff Huntress", "1.0.1")]
    public class TriffHuntressPlugin : BaseUnityPlugin
    {
        // Loads the asset bundle containing the skin assets
        private static AssetBundle assetBundle = null;

        // All the materials whose shader was reset to a RoR2 shader
        private static readonly List<Material> materialsWithRoRShader = new List<Material>();

        // Plugin singleton
        internal static TriffHuntressPlugin Instance { get; private set; }

        // BepInEx logger
        internal static BepInEx.Logging.ManualLogSource InstanceLogger { get; private set; }

        // For this plugin we will:
        // Add the needed skin shaders
        // Add the skins
        private void Awake()
        {
            // Instance of the plugin for other class
            Instance = this;
            InstanceLogger = Logger;

            // Load the asset bundle embedded in the DLL
            using (var assetStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("TriffHuntress.wondatriffhuntress"))
            {
                // The stream is disposed after loading; the bundle itself stays loaded in the
                // static field so later LoadAsset calls still work.
                assetBundle = AssetBundle.LoadFromStream(assetStream);
            }

            // Load skin resources when the Catalog is initialized, skins need a body
            RoR2.BodyCatalog.availability.CallWhenAvailable(BodyCatalogInit);

            // When the languages strings are loaded we'll also load the skin names
            new Hook(typeof(RoR2.Language).GetMethod(nameof(RoR2.Language.LoadStrings)), new Action<Action<RoR2.Language>, RoR2.Language>(LanguageLoadStrings)).Apply();

            // Need to swap the skin shaders so they properly work
            ReplaceShaders();
        }

        // Gives the skin materials the Hopoo Games standard shader
        private static void ReplaceShaders()
        {
           // Both materials keep the game's standard shader; keeping them in a static list holds a
           // reference for the plugin's lifetime.
           materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/Triff/Resources/TriffHuntressSkinBaseMat.mat", "Hopoo Games/Deferred/Standard"));
           materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/Triff/Resources/TriffHuntressSkinAltMat.mat", "Hopoo Games/Deferred/Standard"));
        }

        // Loads material passed in with the RoR2 standard shader for the shader to work properly
        private static Material LoadMaterialWithReplacedShader(string materialPath, string shaderName)
        {
            Material mat = assetBundle.LoadAsset<Material>(materialPath);
            // Shader.Find returns null when the named shader is not loaded, so this has to run
            // after the game's shaders are available.
            mat.shader = Shader.Find(shaderName);
            return mat;
        }

        // By hooking into LanguageLoadStrings we are adding new tokens when they are loaded.
        // The strings are assigned to this new token when it is loading a language
        private static void LanguageLoadStrings(Action<Language> orig, Language self)
        {
            // The original loader runs first so these tokens are written after the language's own
            // strings.
            orig.Invoke(self);

            // Set the names of the two skins
            self.SetStringByToken("VELTETRA_SKIN_TRIFFHUNTRESSSKINBASE_NAME", "Triff");
            self.SetStringByToken("VELTETRA_SKIN_TRIFFHUNTRESSSKINALT_NAME", "Vye");

        }

        // Empty replacement for SkinDef.Awake, so SkinDefs can be created before their fields are filled in
        private static void Nothing(Action<SkinDef> orig, SkinDef self)
        {

        }

        // Adds the SkinDefs to the Huntress Body while SkinDef.Awake is hooked out
        private static void BodyCatalogInit()
        {
            // SkinDef.Awake is replaced while the SkinDefs are built, because CreateInstance runs
            // Awake immediately, before icon, renderers and meshes are assigned.
            var skinDefAwakeHook = new Hook(typeof(SkinDef).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic), new Action<Action<SkinDef>, SkinDef>(Nothing));
            skinDefAwakeHook.Apply();

                AddHuntressBodyTriffHuntressSkinBaseSkin();
                AddHuntressBodyTriffHuntressSkinAltSkin();
                
            // The hook is undone only after both skins are added; each adder catches its own
            // exceptions, so a failing skin cannot skip this Undo and leave SkinDef.Awake disabled
            // for the rest of the game.
            skinDefAwakeHook.Undo();
        }

        // Adds the skin to the HuntressBody
        private static void AddHuntressBodyTriffHuntressSkinBaseSkin()
        {
            var bodyName = "HuntressBody";
            var addSkinName = "TriffHuntressSkinBase";
            try
            {
				// Get HuntressBody GameObject
				var bodyPrefab = RoR2.BodyCatalog.FindBodyPrefab(bodyName);

                var modelLoc = bodyPrefab.GetComponent<ModelLocator>();

				// Get the Huntress Model
				var targetObject = modelLoc.modelTransform.gameObject;

				var modelSkinController = targetObject.GetComponent<ModelSkinController>();

				// Get the renderers of the model; renderer 10 is the body mesh
				var renderersBase = targetObject.GetComponentsInChildren<Renderer>(true);

				// The SkinDef holds all the data for the new skin such as mesh replacements and material swaps
				var SkinDefTriffHuntressSkinBase = ScriptableObject.CreateInstance<SkinDef>();

				// The icon is loaded from the asset bundle
				SkinDefTriffHuntressSkinBase.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\TriffHuntress\\Icons\\TriffHuntressSkinBaseIcon.png");
               
				SkinDefTriffHuntressSkinBase.name = addSkinName;
                
				// The token is the language thing for the name of the skin
				SkinDefTriffHuntressSkinBase.nameToken = "VELTETRA_SKIN_TRIFFHUNTRESSSKINBASE_NAME";

				// Make it so skin takes effect on the Huntress Model
				SkinDefTriffHuntressSkinBase.rootObject = targetObject;

				// The default skin is used as the base skin
                SkinDefTriffHuntressSkinBase.baseSkins = new SkinDef[]
                {
                        modelSkinController.skins[0],
                };
                // No unlockable, so the skin is available from the start.
                SkinDefTriffHuntressSkinBase.unlockableDef = null;
                SkinDefTriffHuntressSkinBase.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                SkinDefTriffHuntressSkinBase.rendererInfos = new CharacterModel.RendererInfo[]
				{
					// Assigns the skin material to the body renderer
					new CharacterModel.RendererInfo
					{
						// LoadAsset returns the same material object already given the standard
						// shader in ReplaceShaders, as long as the bundle stays loaded.
						defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Triff/Resources/TriffHuntressSkinBaseMat.mat"),
						defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
						ignoreOverlays = false,
						renderer = renderersBase[10]
					}
				};

				// Replaces the body mesh with the skin mesh
				SkinDefTriffHuntressSkinBase.meshReplacements = new SkinDef.MeshReplacement[]
				{
					new SkinDef.MeshReplacement
					{
						// Both skins use the same mesh asset and differ only by their material.
						mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\TriffHuntress\\Meshes\\Cylinder.mesh"),
						renderer = renderersBase[10]
					}
				};
				// Empty arrays rather than null, so code iterating these fields finds nothing to
				// replace.
				SkinDefTriffHuntressSkinBase.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
				SkinDefTriffHuntressSkinBase.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();

				// Make the ModelSkinController skins array one larger and add the skin
				Array.Resize(ref modelSkinController.skins, modelSkinController.skins.Length + 1);
                modelSkinController.skins[modelSkinController.skins.Length - 1] = SkinDefTriffHuntressSkinBase;

				// Tell the BodyCatalog our skins
				BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = modelSkinController.skins;

            }
            catch (Exception e)
            {
                // Any failure, such as a missing body, component or asset, is logged and only this
                // skin is skipped; the other adder still runs.
                InstanceLogger.LogWarning($"Failed to add \"{addSkinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogError(e);
            }
        }

        // The same as above, but with the alternative skin
        private static void AddHuntressBodyTriffHuntressSkinAltSkin()
        {
            var bodyName = "HuntressBody";
            var addSkinName = "TriffHuntressSkinAlt";
            try
            {
                var bodyPrefab = RoR2.BodyCatalog.FindBodyPrefab(bodyName);

                var modelLoc = bodyPrefab.GetComponent<ModelLocator>();

                var targetObject = modelLoc.modelTransform.gameObject;

                var modelSkinController = targetObject.GetComponent<ModelSkinController>();

                var renderersAlt = targetObject.GetComponentsInChildren<Renderer>(true);

                var SkinDefTriffHuntressSkinAlt = ScriptableObject.CreateInstance<SkinDef>();

                SkinDefTriffHuntressSkinAlt.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\TriffHuntress\\Icons\\TriffHuntressSkinAltIcon.png");

                SkinDefTriffHuntressSkinAlt.name = addSkinName;

                SkinDefTriffHuntressSkinAlt.nameToken = "VELTETRA_SKIN_TRIFFHUNTRESSSKINALT_NAME";

                SkinDefTriffHuntressSkinAlt.rootObject = targetObject;

                SkinDefTriffHuntressSkinAlt.baseSkins = new SkinDef[]
                {
                        modelSkinController.skins[0],
                };

                SkinDefTriffHuntressSkinAlt.unlockableDef = null;
                SkinDefTriffHuntressSkinAlt.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                SkinDefTriffHuntressSkinAlt.rendererInfos = new CharacterModel.RendererInfo[]
				{
					new CharacterModel.RendererInfo
					{
						defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Triff/Resources/TriffHuntressSkinAltMat.mat"),
						defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
						ignoreOverlays = false,
                        renderer = renderersAlt[10]
					}
				};

                SkinDefTriffHuntressSkinAlt.meshReplacements = new SkinDef.MeshReplacement[]
				{
					new SkinDef.MeshReplacement
					{
						mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\TriffHuntress\\Meshes\\Cylinder.mesh"),
						renderer = renderersAlt[10]
					}
				};
				SkinDefTriffHuntressSkinAlt.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                SkinDefTriffHuntressSkinAlt.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();

                // Make the ModelSkinController skins array one larger and add the skin
                Array.Resize(ref modelSkinController.skins, modelSkinController.skins.Length + 1);
                modelSkinController.skins[modelSkinController.skins.Length - 1] = SkinDefTriffHuntressSkinAlt;

				// Tell the BodyCatalog our skins
				BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = modelSkinController.skins;
			}
            catch (Exception e)
            {
                // Same handling for the alt skin, so it is skipped independently of the base skin.
                InstanceLogger.LogWarning($"Failed to add \"{addSkinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogError(e);
            }
        }
    }
}

// Stand-in for the game's own RoR2 code: its body catalog with Huntress, skins and languages,
// only what the plugin, the start and the tests use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace RoR2
{
    public enum BodyIndex
    {
        None = -1
    }

    public class ResourceAvailability
    {
        private Action onAvailable;
        private bool available;

        public void CallWhenAvailable(Action callback)
        {
            if (available)
                callback();
            else
                onAvailable += callback;
        }

        public void MakeAvailable()
        {
            available = true;
            var callbacks = onAvailable;
            onAvailable = null;
            callbacks?.Invoke();
        }
    }

    public static class BodyCatalog
    {
        public static ResourceAvailability availability = new ResourceAvailability();
        public static SkinDef[][] skins;
        private static GameObject[] bodyPrefabs = Array.Empty<GameObject>();

        // The game's init: builds its bodies, then the catalog of them.
        public static void Init() => SetBodyPrefabs(BuildHuntress());

        // The catalog of these bodies, with each body's skins by body index; then it is available.
        public static void SetBodyPrefabs(params GameObject[] prefabs)
        {
            bodyPrefabs = prefabs;
            skins = prefabs.Select(prefab => prefab.GetComponent<ModelLocator>()?.modelTransform.gameObject.GetComponent<ModelSkinController>()?.skins ?? Array.Empty<SkinDef>()).ToArray();
            availability.MakeAvailable();
        }

        public static GameObject FindBodyPrefab(string bodyName) => bodyPrefabs.FirstOrDefault(prefab => prefab.name == bodyName);

        public static BodyIndex FindBodyIndex(GameObject bodyPrefab) => (BodyIndex)Array.IndexOf(bodyPrefabs, bodyPrefab);

        // Huntress's body and model: the model's renderers, the body mesh's at index 10, and her default skin.
        private static GameObject BuildHuntress()
        {
            var body = new GameObject("HuntressBody");
            var model = new GameObject("mdlHuntress");
            model.transform.parent = body.transform;
            body.AddComponent<ModelLocator>().modelTransform = model.transform;
            for (var i = 0; i <= 10; i++)
            {
                var part = new GameObject(i == 10 ? "HuntressMesh" : "HuntressPart" + i);
                part.AddComponent<Renderer>();
                part.transform.parent = model.transform;
            }
            model.AddComponent<ModelSkinController>().skins = new[]
            {
                new SkinDef
                {
                    name = "skinHuntressDefault",
                    nameToken = "HUNTRESS_DEFAULT_SKIN_NAME",
                    rootObject = model,
                    rendererInfos = Array.Empty<CharacterModel.RendererInfo>(),
                    meshReplacements = Array.Empty<SkinDef.MeshReplacement>()
                }
            };
            return body;
        }
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins;
    }

    public class CharacterModel : MonoBehaviour
    {
        public struct RendererInfo
        {
            public Material defaultMaterial;
            public UnityEngine.Rendering.ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
            public Renderer renderer;
        }
    }

    public class UnlockableDef : ScriptableObject
    {
    }

    public class SkinDef : ScriptableObject
    {
        public Sprite icon;
        public string nameToken;
        public GameObject rootObject;
        public SkinDef[] baseSkins;
        public UnlockableDef unlockableDef;
        public GameObjectActivation[] gameObjectActivations;
        public CharacterModel.RendererInfo[] rendererInfos;
        public MeshReplacement[] meshReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;
        public ProjectileGhostReplacement[] projectileGhostReplacements;

        // What Awake baked: the index, among the root object's renderers, of each renderer the skin changes.
        private int[] bakedRendererIndices;

        // The game bakes a skin from its fields when it is created; on empty fields this throws.
        private void Awake()
        {
            var renderers = rootObject.GetComponentsInChildren<Renderer>(true);
            bakedRendererIndices = rendererInfos.Select(info => Array.IndexOf(renderers, info.renderer)).ToArray();
        }

        public struct GameObjectActivation
        {
        }

        public struct MeshReplacement
        {
            public Mesh mesh;
            public Renderer renderer;
        }

        public struct MinionSkinReplacement
        {
        }

        public struct ProjectileGhostReplacement
        {
        }
    }

    public class Language
    {
        private static readonly Dictionary<string, Language> languages = new Dictionary<string, Language>();
        private readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public static Language GetOrCreateLanguage(string name)
        {
            if (!languages.TryGetValue(name, out var language))
                languages[name] = language = new Language();
            return language;
        }

        // There are no language files here: a load starts the string table afresh.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadStrings() => strings.Clear();

        public void SetStringByToken(string token, string value) => strings[token] = value;

        // An unknown token is shown as itself.
        public string GetString(string token) => strings.TryGetValue(token, out var value) ? value : token;
    }
}

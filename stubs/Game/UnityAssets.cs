// Stand-in for Unity's assets and rendering components (UnityEngine, .UI, .Rendering,
// .Networking, .AddressableAssets, .ResourceManagement): blank materials, meshes and sprites that
// keep what is set on them, and an asset bundle read from the mod's plain-text placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Blank assets and components that only keep what is set on them. AssetBundle.LoadFromStream
    /// builds sprites, meshes, materials and prefab models from text lines, nests each indented
    /// part under the part one character less indented, and then fills each ChildLocator with every
    /// object below its own. Addressables make a blank object named after the key's file name on
    /// first request and return that same object for the key afterwards.
    /// </summary>
    public class Shader : Object { }
    public class Texture : Object { }
    public class Mesh : Object { }

    public class Sprite : Object
    {
        public Texture texture;
    }

    public class Material : Object
    {
        public Shader shader;
        public string[] shaderKeywords = new string[0];
        Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; name = shader ? shader.name : ""; }

        /// <summary>
        /// Unity's copy constructor also copies shader keywords; here shaderKeywords stays a new
        /// empty array.
        /// </summary>
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            properties = new Dictionary<string, object>(source.properties);
        }

        internal override void OnCopied() => properties = new Dictionary<string, object>(properties);

        public void SetColor(string name, Color value) => properties[name] = value;
        public void SetFloat(string name, float value) => properties[name] = value;
        public void SetTexture(string name, Texture value) => properties[name] = value;
        public Color GetColor(string name) => properties.TryGetValue(name, out var v) ? (Color)v : default;
        public float GetFloat(string name) => properties.TryGetValue(name, out var v) ? (float)v : 0;
        public Texture GetTexture(string name) => properties.TryGetValue(name, out var v) ? (Texture)v : null;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        /// <summary>Reading gives this renderer its own copy of the shared material, as in Unity.</summary>
        public Material material
        {
            get
            {
                if (sharedMaterial && !ownMaterial) { sharedMaterial = Instantiate(sharedMaterial); ownMaterial = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownMaterial = true; }
        }
        bool ownMaterial;
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Animator : Behaviour
    {
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public object material;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius, height;
        public int direction;
    }

    public enum RigidbodyInterpolation { None }
    public enum CollisionDetectionMode { Discrete }
    public enum RigidbodyConstraints { None }

    public class Rigidbody : Component
    {
        public float mass, drag, angularDrag;
        public bool useGravity, isKinematic;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
        public RigidbodyConstraints constraints;
    }

    /// <summary>
    /// Reads the mod's placeholder bundle: one line an asset, "Kind name [property …]", with a
    /// model's parts indented below it as "name: Component …"; "#" starts a comment.
    /// </summary>
    public class AssetBundle : Object
    {
        readonly List<Object> assets = new List<Object>();

        public static AssetBundle LoadFromStream(Stream stream)
        {
            var bundle = new AssetBundle();
            var parents = new List<Transform>();
            foreach (var raw in new StreamReader(stream).ReadToEnd().Split('\n'))
            {
                var line = raw.Split('#')[0].TrimEnd();
                if (line.Trim().Length == 0) continue;
                int depth = line.Length - line.TrimStart().Length;
                var words = line.Trim().Split(new[] { ' ', ':' }, StringSplitOptions.RemoveEmptyEntries);
                if (depth > 0)
                {
                    var part = new GameObject(words[0]);
                    part.transform.SetParent(parents[depth - 1], false);
                    AddParts(part, words.Skip(1));
                    if (parents.Count > depth) parents.RemoveRange(depth, parents.Count - depth);
                    parents.Add(part.transform);
                    continue;
                }
                Object asset;
                switch (words[0])
                {
                    case "Sprite": asset = new Sprite { texture = new Texture { name = words[1] } }; break;
                    case "Mesh": asset = new Mesh(); break;
                    case "Material":
                        var material = new Material((Shader)null);
                        foreach (var property in words.Skip(2)) material.SetTexture(property, new Texture { name = words[1] + property });
                        asset = material;
                        break;
                    default:
                        var model = new GameObject(words[1]) { isPrefab = true };
                        AddParts(model, words.Skip(2));
                        parents.Clear();
                        parents.Add(model.transform);
                        asset = model;
                        break;
                }
                asset.name = words[1];
                bundle.assets.Add(asset);
            }
            foreach (var locator in bundle.assets.OfType<GameObject>().SelectMany(m => m.GetComponentsInChildren<RoR2.ChildLocator>(true)))
                locator.transformPairs = locator.transform.gameObject.Tree().Skip(1).Select(g => new RoR2.ChildLocator.NameTransformPair { name = g.name, transform = g.transform }).ToArray();
            return bundle;
        }

        static void AddParts(GameObject go, IEnumerable<string> components)
        {
            foreach (var name in components)
            {
                var type = Type.GetType("UnityEngine." + name) ?? Type.GetType("RoR2." + name);
                var c = go.AddComponent(type);
                if (c is Renderer r) r.sharedMaterial = new Material((Shader)null) { name = go.name };
                if (c is SkinnedMeshRenderer s) s.sharedMesh = new Mesh { name = go.name };
                if (c is MeshFilter f) f.mesh = new Mesh { name = go.name };
            }
        }

        public T LoadAsset<T>(string name) where T : Object => assets.OfType<T>().FirstOrDefault(a => a.name == name);
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public bool preserveAspect;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class RawImage : Behaviour { }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine.Networking
{
    public class NetworkIdentity : Behaviour
    {
        public bool localPlayerAuthority;
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    /// <summary>Only here so that the namespace that PartingGift names exists.</summary>
    internal class Placeholder { }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<T>
    {
        internal T result;
        public T WaitForCompletion() => result;
    }
}

namespace UnityEngine.AddressableAssets
{
    using UnityEngine.ResourceManagement.AsyncOperations;

    /// <summary>The game's addressable content that the mod loads, made on first request.</summary>
    public static class Addressables
    {
        static readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key)
        {
            string path = (string)key;
            if (!loaded.TryGetValue(path, out var asset))
            {
                // Any key succeeds here, giving a blank object named after the file, while Unity's
                // Addressables fail the operation for a key that is not in a catalog; the handle
                // here is complete at once.
                asset = typeof(T) == typeof(GameObject) ? (object)new GameObject(Path.GetFileNameWithoutExtension(path)) { isPrefab = true } : Activator.CreateInstance(typeof(T));
                ((Object)asset).name = Path.GetFileNameWithoutExtension(path);
                loaded[path] = asset;
            }
            return new AsyncOperationHandle<T> { result = (T)asset };
        }
    }
}

// Stand-in for the Unity engine (UnityEngine).
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // The copy's references into the original point at its own parts; assets stay shared.
        public static GameObject Instantiate(GameObject original)
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, null, copies);
            foreach (Object part in copies.Values)
            {
                foreach (FieldInfo field in part.GetType().GetFields())
                {
                    if (field.GetValue(part) is Object value && copies.TryGetValue(value, out Object mapped))
                    {
                        field.SetValue(part, mapped);
                    }
                }
            }
            return copy;
        }

        private static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(original.name);
            copy.transform.SetParent(parent);
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (Component component in original.components.Where(c => !(c is Transform)))
            {
                // MemberwiseClone leaves every reference field, lists and dictionaries included,
                // shared between original and copy; Unity copies serialized fields' contents and
                // resets non-serialized ones.
                Component part = (Component)component.MemberwiseClone();
                copies[component] = part;
                copy.components.Add(part);
            }
            foreach (Transform child in original.transform.children)
            {
                Copy(child.gameObject, copy.transform, copies);
            }
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
        }

        public Transform transform => GetComponent<Transform>();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponentsInChildren<T>() =>
            gameObject.GetComponents<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// Unlike Unity, the old parent keeps the child, and a null parent leaves it where it was.
        /// </summary>
        public void SetParent(Transform parent) => parent?.children.Add(this);
    }

    public class MonoBehaviour : Component { }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => assets.TryGetValue(path, out Object asset) ? asset as T : null;
    }

    public static class Time
    {
        public static float fixedDeltaTime = 0.02f;
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a) => (this.r, this.g, this.b, this.a) = (r, g, b, a);
    }

    public class Renderer : Component
    {
        private Material[] materials = new Material[0];

        public Material[] sharedMaterials { get => (Material[])materials.Clone(); set => materials = (Material[])value.Clone(); }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            textures = new Dictionary<string, Texture>(source.textures);
        }

        public bool HasProperty(string name) => textures.ContainsKey(name);

        public Texture GetTexture(string name) => textures.TryGetValue(name, out Texture texture) ? texture : null;

        public void SetTexture(string name, Texture value) => textures[name] = value;
    }

    public enum TextureFormat { RGBA32 }

    public enum TextureWrapMode { Repeat }

    public enum FilterMode { Bilinear }

    public class Texture : Object
    {
        public int width, anisoLevel;
        public TextureWrapMode wrapMode;
        public FilterMode filterMode;
    }

    public class Texture2D : Texture
    {
        private static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        /// <summary>
        /// Width and height are ignored, so width stays 0 until LoadImage; Unity's constructor sets
        /// the size.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { }

        // Takes PNG bytes and the width from their header; refuses anything else.
        public bool LoadImage(byte[] data)
        {
            // Unity's LoadImage also takes JPG and sets width and height; here only PNG is read
            // and only width.
            if (data.Length < 20 || !data.Take(8).SequenceEqual(PngSignature))
            {
                return false;
            }
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            return true;
        }
    }

    public class Sprite : Object { }
}

// Stand-in for the Unity engine (UnityEngine): a plain scene graph with no rendering, so that the
// mod's code builds, clones and changes objects for real. Positions add up along the parents
// without rotation or scale. Time.StepFrame plays the engine's frame loop for the host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnhollowerBaseLib;
using UnhollowerRuntimeLib;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Object : Il2CppObjectBase
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Clones the whole GameObject with its components and children, keeping local values and
        /// active flags. A component original clones its GameObject and returns the clone's
        /// component in the same place.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            // Components are copied by MemberwiseClone and get no Awake or OnEnable, which Unity
            // sends to the active behaviours of a new instance.
            var clone = GameObject.CloneTree(source);
            clone.name = source.name + "(Clone)";
            clone.transform.SetParent(parent);

            if (original is GameObject)
                return clone as T;
            return clone.m_Components[source.m_Components.IndexOf((Component)(Object)original)] as T;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_All = new List<GameObject>();
        internal readonly List<Component> m_Components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            active = true;
            transform = Attach(new Transform());
            s_All.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool active { get; set; }
        public int layer { get; set; }

        internal bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only the flag changes here; Unity also sends OnEnable or OnDisable to the object's
        /// behaviours.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
        }

        public T AddComponent<T>() where T : Component
        {
            var type = typeof(T);
            if (typeof(MonoBehaviour).IsAssignableFrom(type) && type.Assembly != typeof(MonoBehaviour).Assembly && !ClassInjector.s_Registered.Contains(type))
                throw new InvalidOperationException($"{type.FullName} is not registered in Il2Cpp");

            var pointerConstructor = type.GetConstructor(new[] { typeof(IntPtr) });
            // The component is only constructed, unlike Unity, which calls Awake and OnEnable on
            // an added MonoBehaviour.
            var component = pointerConstructor != null ? pointerConstructor.Invoke(new object[] { IntPtr.Zero }) : Activator.CreateInstance(type);
            return Attach((T)component);
        }

        public T GetComponent<T>() where T : Component
        {
            return m_Components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Objects that are not active in the hierarchy are skipped unless includeInactive is set.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            var found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        private void Collect<T>(List<T> found, bool includeInactive) where T : Component
        {
            if (!includeInactive && !activeInHierarchy)
                return;

            found.AddRange(m_Components.OfType<T>());
            foreach (var child in transform.m_Children)
                child.gameObject.Collect(found, includeInactive);
        }

        private T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            m_Components.Add(component);
            return component;
        }

        internal static GameObject CloneTree(GameObject original)
        {
            var clone = new GameObject(original.name) { active = original.active, layer = original.layer };
            clone.transform.localPosition = original.transform.localPosition;
            clone.transform.localEulerAngles = original.transform.localEulerAngles;
            clone.transform.localScale = original.transform.localScale;

            foreach (var component in original.m_Components.Skip(1))
                clone.Attach(component.Clone());
            foreach (var child in original.transform.m_Children)
                CloneTree(child.gameObject).transform.SetParent(clone.transform);

            return clone;
        }

        /// <summary>
        /// Makes the object at a '/' path of child names below this one, with the children that
        /// are missing on the way.
        /// </summary>
        internal GameObject Child(string path)
        {
            var found = transform;
            foreach (var childName in path.Split('/'))
            {
                var next = found.FindChild(childName);
                if (next == null)
                {
                    next = new GameObject(childName).transform;
                    next.SetParent(found);
                }
                found = next;
            }
            return found.gameObject;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return gameObject.GetComponentsInChildren<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        internal virtual Component Clone()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> m_Children = new List<Transform>();

        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public Vector3 localEulerAngles { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        /// <summary>
        /// Follows a '/' path of child names, inactive children included; null when one is missing.
        /// </summary>
        public Transform FindChild(string path)
        {
            var found = this;
            foreach (var childName in path.Split('/'))
            {
                found = found.m_Children.FirstOrDefault(child => child.name == childName);
                if (found == null)
                    return null;
            }
            return found;
        }

        internal void SetParent(Transform newParent)
        {
            parent?.m_Children.Remove(this);
            parent = newParent;
            newParent?.m_Children.Add(this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public MonoBehaviour(IntPtr pointer)
        {
        }
    }

    public class Renderer : Component
    {
        internal Material[] m_Materials = new Material[0];
        private bool m_OwnsMaterials;

        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public bool castShadows
        {
            get => shadowCastingMode != ShadowCastingMode.Off;
            set => shadowCastingMode = value ? ShadowCastingMode.On : ShadowCastingMode.Off;
        }

        public Material material => materials[0];

        /// <summary>
        /// The first get gives this renderer its own copies of its shared materials.
        /// </summary>
        public Material[] materials
        {
            get
            {
                if (!m_OwnsMaterials)
                {
                    // The copies keep the shared material's name, unlike Unity, which appends "
                    // (Instance)" to materials it instantiates.
                    m_Materials = m_Materials.Select(shared => new Material(shared)).ToArray();
                    m_OwnsMaterials = true;
                }
                return (Material[])m_Materials.Clone();
            }
        }

        internal override Component Clone()
        {
            var clone = (Renderer)base.Clone();
            clone.m_OwnsMaterials = false;
            return clone;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class MeshCollider : Component
    {
    }

    public class Mesh : Object
    {
    }

    public class Texture2D : Object
    {
    }

    public class Shader : Object
    {
        internal static readonly Dictionary<string, Shader> s_Registered = new Dictionary<string, Shader>();

        internal Shader(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// The shader that the game registered under that name, else null.
        /// </summary>
        public static Shader Find(string name)
        {
            return s_Registered.TryGetValue(name, out var shader) ? shader : null;
        }
    }

    public class Material : Object
    {
        private string[] m_Keywords = new string[0];

        internal Material(string name, Shader shader)
        {
            this.name = name;
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            mainTexture = source.mainTexture;
            m_Keywords = source.m_Keywords;
        }

        public Shader shader { get; set; }
        public Texture2D mainTexture { get; set; }

        public string[] shaderKeywords
        {
            get => (string[])m_Keywords.Clone();
            set => m_Keywords = (string[])value.Clone();
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public override string ToString() => $"({x:0.###}, {y:0.###}, {z:0.###})";
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color black => new Color(0f, 0f, 0f, 1f);
    }

    public struct LayerMask
    {
        private static readonly string[] s_Layers = { "Default", "TransparentFX", "Ignore Raycast", "InvisibleWall", "Water", "UI", "ProjectileBlocker" };

        /// <summary>
        /// The index of the game's named layer, or -1 when there is none by that name.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(s_Layers, layerName);
        }
    }

    public static class Time
    {
        public static float time { get; private set; }

        /// <summary>
        /// The host's frame: advances the clock, then calls Update() on the enabled MonoBehaviours
        /// of the objects that are active in the hierarchy.
        /// </summary>
        public static void StepFrame(float deltaTime)
        {
            time += deltaTime;
            foreach (var gameObject in GameObject.s_All.ToArray())
            {
                if (!gameObject.activeInHierarchy)
                    continue;

                foreach (var behaviour in gameObject.m_Components.OfType<MonoBehaviour>().ToArray())
                {
                    // Only Update is called; unlike Unity, there is no Start before the first
                    // Update and no LateUpdate.
                    var update = behaviour.GetType().GetMethod("Update", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                    if (behaviour.enabled && update != null)
                        update.Invoke(behaviour, null);
                }
            }
        }
    }

    /// <summary>
    /// Empty in this stub, unlike Unity's Random, which provides Range, value and other members.
    /// </summary>
    public static class Random
    {
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        ShadowsOnly
    }
}

namespace UnityEngine.UIElements
{
    internal static class Placeholder
    {
    }
}

// Stand-in for the Unity engine (4.x API), not the engine: the objects and components that src/ uses.
// Nothing is drawn, simulated or played; a component keeps the values that the scripts set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static implicit operator bool(Object obj) { return obj != null && !obj.destroyed; }

        // Takes effect at the end of the frame, or t seconds of scaled time later.
        public static void Destroy(Object obj, float t = 0f)
        {
            // Only GameObjects can be destroyed here: a component fails the cast, whereas Unity
            // removes just that component.
            Engine.destroys.Add(((GameObject)obj, Engine.clock + t));
        }

        // The copy is active, since the host keeps its prefabs inactive.
        public static Object Instantiate(Object original)
        {
            var copy = Copy(Owner(original), null);
            return original is Component ? copy.GetComponent(original.GetType()) : copy;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var copy = Instantiate(original);
            Owner(copy).transform.position = position;
            Owner(copy).transform.rotation = rotation;
            return copy;
        }

        static GameObject Owner(Object obj)
        {
            return obj as GameObject ?? ((Component)obj).gameObject;
        }

        static GameObject Copy(GameObject original, Transform parent)
        {
            var copy = new GameObject(parent == null ? original.name + "(Clone)" : original.name) { tag = original.tag };
            copy.transform.position = original.transform.position;
            copy.transform.rotation = original.transform.rotation;
            if (parent != null)
            {
                copy.SetActive(original.activeSelf);
                copy.transform.parent = parent;
            }
            foreach (var component in original.components.Skip(1))
            {
                // The components are shallow copies, so fields that point at objects inside the
                // original still point there, whereas Unity remaps such references to the copy.
                copy.Add((Component)component.MemberwiseClone());
            }
            foreach (Transform child in original.transform)
            {
                Copy(child.gameObject, copy.transform);
            }
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public readonly Transform transform;
        public string tag;
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Only the flag changes, and no OnEnable or OnDisable is called, unlike Unity.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            Add(component);
            return component;
        }

        internal void Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour && activeInHierarchy)
            {
                Engine.Call(component, "OnEnable");
            }
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        /// <summary>
        /// When no script has the method, nothing happens, whereas Unity by default logs an error
        /// for a message with no receiver.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                Engine.Call(behaviour, methodName, value);
            }
        }

        public void BroadcastMessage(string methodName)
        {
            SendMessage(methodName);
            foreach (Transform child in transform.Cast<Transform>().ToList())
            {
                child.gameObject.BroadcastMessage(methodName);
            }
        }

        public static GameObject Find(string name)
        {
            // Only an exact name matches here, whereas Unity also accepts a path with slashes.
            return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public Transform transform { get { return gameObject.transform; } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponentInChildren(Type type)
        {
            return gameObject.GetComponent(type) ?? transform.Cast<Transform>().Select(child => child.GetComponentInChildren(type)).FirstOrDefault(found => found != null);
        }

        public void BroadcastMessage(string methodName)
        {
            gameObject.BroadcastMessage(methodName);
        }
    }

    public sealed class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;

        // No rotation math here: up is the world's.
        public Vector3 up { get { return Vector3.up; } }
        public int childCount { get { return children.Count; } }

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return children.GetEnumerator();
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field, so turning it on or off calls no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add((this, methodName, Engine.clock + time));
        }
    }

    public class Camera : Behaviour { }

    public class GUIText : Behaviour { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
        }
    }

    public class ParticleEmitter : Component
    {
        public bool emit;
        public int particleCount;

        public void Emit()
        {
            particleCount++;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public RigidbodyConstraints constraints;
    }

    public class Animator : Behaviour
    {
        public void SetBool(string name, bool value)
        {
            Console.WriteLine(gameObject.name + ": " + name + " = " + value);
        }
    }

    public class GUIStyle { }

    public class GUISkin : Object
    {
        public GUIStyle[] customStyles;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour { }
}

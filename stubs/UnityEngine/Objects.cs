// A plain stand-in for the Unity engine (not Unity's code): game objects, their components and
// transforms with parents, as the scripts in src/ call them. It is not a renderer and not a physics
// engine: a Renderer only says whether it is shown.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    public class Object
    {
        string objectName;
        public virtual string name { get { return objectName; } set { objectName = value; } }

        /// <summary>
        /// Only a null reference is false here. Unity's test also gives false for an object that
        /// has been destroyed.
        /// </summary>
        public static implicit operator bool(Object o) { return o != null; }

        // Clones a game object: its name, its transform's world values and copies of its components.
        public static Object Instantiate(Object original)
        {
            // Copies only this object's own components, and shallowly, so arrays and other
            // reference fields are shared with the original. No children are cloned, unlike Unity,
            // which copies the whole hierarchy with its serialized data. An argument that is not a
            // GameObject throws an InvalidCastException here.
            GameObject src = (GameObject)original, go = new GameObject(src.name + "(Clone)");
            go.layer = src.layer;
            go.transform.localPosition = src.transform.position;
            go.transform.localRotation = src.transform.rotation;
            go.transform.localScale = src.transform.localScale;
            for (int i = 1; i < src.components.Count; i++)
            {
                Component c = (Component)src.components[i].MemberwiseClone();
                MonoBehaviour b = c as MonoBehaviour;
                if (b) { b.started = false; b.messages = null; }
                go.Add(c);
            }
            return go;
        }
    }

    public class GameObject : Object
    {
        public readonly List<Component> components = new List<Component>();
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent(typeof(Transform));
            Engine.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        // Adds first what the type's RequireComponent attributes ask for and this object lacks.
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            return Add((Component)Activator.CreateInstance(type));
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal Component Add(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour) Engine.behaviours.Add((MonoBehaviour)c);
            return c;
        }

        public Component GetComponent(Type type) { return components.Find(type.IsInstanceOfType); }
        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

        public static GameObject Find(string name) { return Engine.objects.Find(o => o.name == name); }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public Renderer renderer { get { return gameObject.renderer; } }
        public Rigidbody rigidbody { get { return gameObject.GetComponent<Rigidbody>(); } }
        public ParticleEmitter particleEmitter { get { return gameObject.GetComponent<ParticleEmitter>(); } }

        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal Dictionary<string, Action> messages;

        // Calls the script's own Start, Update, LateUpdate or OnGUI, if it declares one.
        internal void Send(string message)
        {
            Action call;
            if (messages == null) messages = new Dictionary<string, Action>();
            if (!messages.TryGetValue(message, out call))
            {
                var m = GetType().GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                                            System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                messages[message] = call = m == null ? null : (Action)Delegate.CreateDelegate(typeof(Action), this, m);
            }
            if (call != null) call();
        }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        // Setting the parent keeps the world position and rotation, as Unity does.
        public Transform parent
        {
            get { return parentTransform; }
            set { Vector3 p = position; Quaternion r = rotation; parentTransform = value; position = p; rotation = r; }
        }

        Vector3 lossyScale { get { return parentTransform ? Vector3.Scale(parentTransform.lossyScale, localScale) : localScale; } }

        public Vector3 position
        {
            get { return parentTransform ? parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPosition) : localPosition; }
            set
            {
                if (!parentTransform) { localPosition = value; return; }
                Vector3 l = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position), s = parentTransform.lossyScale;
                localPosition = new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get { return parentTransform ? parentTransform.rotation * localRotation : localRotation; }
            set { localRotation = parentTransform ? Quaternion.Inverse(parentTransform.rotation) * value : value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.magnitude > 1e-6f) rotation = Quaternion.LookRotation(d, worldUp);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float degrees)
        {
            Quaternion q = Quaternion.AngleAxis(degrees, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void RotateAroundLocal(Vector3 axis, float radians)
        {
            localRotation = localRotation * Quaternion.AngleAxis(radians * Mathf.Rad2Deg, axis);
        }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class ParticleEmitter : Component { }

    // Moved by the frame's physics step (Engine.Frame): gravity, drag, and the ground colliders
    // that it rests on. Mass 1.
    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float drag;
        public bool useGravity = true;

        /// <summary>
        /// The velocity changes at once by force times Time.deltaTime, where Unity applies the
        /// force over the next physics step and divides by the body's mass.
        /// </summary>
        public void AddForce(Vector3 force) { velocity = velocity + force * Time.deltaTime; }
    }

    public enum CollisionFlags { None }

    public class CharacterController : Component
    {
        public CollisionFlags Move(Vector3 motion)
        {
            // Moves the full motion with no collision test and always reports None, unlike Unity,
            // which stops at colliders and reports the sides it hit.
            transform.position = transform.position + motion;
            return CollisionFlags.None;
        }
    }

    // Ground: a level plane at its transform's height, hit by Physics.Raycast on its object's layer.
    public class Collider : Component { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60, nearClipPlane = 0.3f;

        // The scene's first camera.
        public static Camera mainCamera
        {
            // Takes the first object with a camera, enabled or not and with no tag check, where
            // Unity's main camera is the first enabled one tagged MainCamera.
            get
            {
                foreach (GameObject o in Engine.objects)
                {
                    Camera c = o.GetComponent<Camera>();
                    if (c) return c;
                }
                return null;
            }
        }

        float focal { get { return Screen.height * 0.5f / (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        // Pixels from the bottom left; z is the depth in front of the camera (negative behind).
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(Screen.width * 0.5f + l.x * focal / l.z, Screen.height * 0.5f + l.y * focal / l.z, l.z);
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 d = transform.rotation * new Vector3(p.x - Screen.width * 0.5f, p.y - Screen.height * 0.5f, focal);
            return new Ray(transform.position + d * (nearClipPlane / focal), d);
        }
    }

    // pixelInset is in pixels; the transform's position x and y place it on the screen from 0 to 1.
    public class GUITexture : Behaviour
    {
        public Rect pixelInset;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, playOnAwake, isPlaying;
        public float volume = 1;

        /// <summary>
        /// isPlaying stays true from then on; in Unity it turns false when a clip that does not
        /// loop ends.
        /// </summary>
        public void Play() { isPlaying = true; }
    }

    public class AudioClip : Object { }

    public class Material : Object
    {
        public Vector2 mainTextureOffset;
    }

    public class Texture : Object { }

    public class Texture2D : Texture { }

    public class GUIStyle { }
}

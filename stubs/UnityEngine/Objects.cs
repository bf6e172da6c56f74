// Stand-in for the Unity engine: game objects, their components and the scene they live in.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored here, unlike Unity, which adds the required component when the
        /// component is added.
        /// </summary>
        public RequireComponent(Type inType) { }
    }

    public class Object
    {
        public string name;

        /// <summary>
        /// The first component of the type on an active object, in the order the objects were made.
        /// </summary>
        public static Object FindObjectOfType(Type inType)
        {
            Object[] found = FindObjectsOfType(inType);
            return found.Length > 0 ? found[0] : null;
        }

        public static Object[] FindObjectsOfType(Type inType)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject game_object in GameObject.all)
            {
                if (game_object.activeSelf)
                    found.AddRange(game_object.components.FindAll(inType.IsInstanceOfType));
            }
            return found.ToArray();
        }

        /// <summary>
        /// Clones the whole object with copies of its components; the clone is active and awake, and
        /// the clone's counterpart of inOriginal is returned.
        /// </summary>
        public static Object Instantiate(Object inOriginal)
        {
            GameObject source = inOriginal as GameObject ?? ((Component)inOriginal).gameObject;
            GameObject clone = new GameObject(source.name + "(Clone)");
            clone.SetActive(false);
            clone.layer = source.layer;
            clone.components.Clear();
            foreach (Component component in source.components)
                clone.components.Add(component.CloneFor(clone));
            clone.SetActive(true);

            if (inOriginal is GameObject)
                return clone;
            return clone.components[source.components.IndexOf((Component)inOriginal)];
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        bool active = true;
        public int layer;

        public GameObject(string inName)
        {
            name = inName;
            all.Add(this);
            Attach(new Transform());
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return active; } }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            return component;
        }

        void Attach(Component inComponent)
        {
            inComponent.game_object = this;
            components.Add(inComponent);
            Wake(inComponent);
        }

        void Wake(Component inComponent)
        {
            MonoBehaviour behaviour = inComponent as MonoBehaviour;
            if (active && behaviour != null && !behaviour.awoken)
            {
                behaviour.awoken = true;
                Engine.Call(behaviour, "Awake");
            }
        }

        /// <summary>
        /// Activating wakes the behaviours that have not had Awake yet.
        /// </summary>
        public void SetActive(bool inValue)
        {
            active = inValue;
            if (active)
            {
                foreach (Component component in components.ToArray())
                    Wake(component);
            }
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)components.Find(component => component is T);
        }

        public static GameObject Find(string inName)
        {
            return all.Find(game_object => game_object.active && game_object.name == inName);
        }

        /// <summary>
        /// Calls the named method, private ones too, on every behaviour of this object that has it.
        /// </summary>
        public void SendMessage(string inMethodName)
        {
            // A method name that no behaviour has is ignored silently here. Unity logs an error
            // that the message has no receiver.
            foreach (Component component in components.ToArray())
            {
                if (component is MonoBehaviour)
                    Engine.Call((MonoBehaviour)component, inMethodName);
            }
        }
    }

    public class Component : Object
    {
        internal GameObject game_object;

        public GameObject gameObject { get { return game_object; } }
        public Transform transform { get { return game_object.transform; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }

        public T GetComponent<T>() where T : Component
        {
            return game_object.GetComponent<T>();
        }

        internal virtual Component CloneFor(GameObject inOwner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.game_object = inOwner;
            return copy;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal override Component CloneFor(GameObject inOwner)
        {
            MonoBehaviour copy = (MonoBehaviour)base.CloneFor(inOwner);
            copy.awoken = false;
            copy.started = false;
            return copy;
        }

        public void StartCoroutine(string inMethodName)
        {
            StartCoroutine((IEnumerator)Engine.Call(this, inMethodName));
        }

        /// <summary>
        /// Runs the routine up to its first yield now, and on from there in later frames.
        /// </summary>
        public void StartCoroutine(IEnumerator inRoutine)
        {
            if (inRoutine != null)
                Engine.StartRoutine(this, inRoutine);
        }

        public static void print(object inMessage)
        {
            Debug.Log(inMessage);
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;

        public Vector3 up { get { return rotation * Vector3.up; } }

        public void LookAt(Vector3 inTarget, Vector3 inWorldUp)
        {
            rotation = Quaternion.LookRotation(inTarget - position, inWorldUp);
        }
    }

    public class Material
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material() { }

        public Material(Material inSource)
        {
            colors = new Dictionary<string, Color>(inSource.colors);
        }

        public Color color
        {
            get { Color value; return colors.TryGetValue("_Color", out value) ? value : Color.white; }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string inName, Color inColor)
        {
            colors[inName] = inColor;
        }

        public override string ToString()
        {
            List<string> shown = new List<string>();
            foreach (KeyValuePair<string, Color> pair in colors)
                shown.Add(pair.Key + " " + pair.Value);
            return string.Join(" ", shown);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material own_material;

        /// <summary>
        /// Each renderer has a material of its own, made on first use.
        /// </summary>
        public Material material
        {
            get { return own_material ?? (own_material = new Material()); }
            set { own_material = value; }
        }

        internal override Component CloneFor(GameObject inOwner)
        {
            Renderer copy = (Renderer)base.CloneFor(inOwner);
            copy.own_material = new Material(material);
            return copy;
        }
    }

    public class MeshRenderer : Renderer { }

    public class Collider : Component { }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest sphere of an active object on a layer in the mask that the ray meets within
        /// inMaxDistance; a hidden renderer does not hide it.
        /// </summary>
        public static bool Raycast(Ray inRay, out RaycastHit outHit, float inMaxDistance, int inLayerMask)
        {
            outHit = new RaycastHit();
            float nearest = inMaxDistance;
            // Only sphere colliders are hit in this stub. Unity's Raycast tests colliders of every
            // shape.
            foreach (SphereCollider sphere in Object.FindObjectsOfType(typeof(SphereCollider)))
            {
                if ((inLayerMask & (1 << sphere.gameObject.layer)) == 0)
                    continue;
                Vector3 scale = sphere.transform.localScale;
                float radius = sphere.radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
                Vector3 offset = inRay.origin - sphere.transform.position;
                float b = Vector3.Dot(offset, inRay.direction);
                float discriminant = b * b - (Vector3.Dot(offset, offset) - radius * radius);
                if (discriminant < 0)
                    continue;
                float root = (float)Math.Sqrt(discriminant);
                // When the ray starts inside a sphere, this stub reports the far exit point as a
                // hit. Unity does not report colliders that contain the ray's origin.
                float distance = -b - root >= 0 ? -b - root : -b + root;
                if (distance >= 0 && distance <= nearest)
                {
                    nearest = distance;
                    outHit.collider = sphere;
                }
            }
            return outHit.collider != null;
        }
    }

    /// <summary>
    /// A perspective camera looking along its own +z with a vertical field of view; screen points
    /// have their origin at the bottom left.
    /// </summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60.0f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000.0f;

        /// <summary>
        /// The first Camera on an active object is returned here. Unity returns the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return FindObjectOfType(typeof(Camera)) as Camera; } }

        float Focal { get { return 1.0f / (float)Math.Tan(fieldOfView * Math.PI / 360.0); } }
        float Aspect { get { return (float)Screen.width / Screen.height; } }

        public Vector3 WorldToScreenPoint(Vector3 inPosition)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (inPosition - transform.position);
            float ndc_x = local.x * Focal / (Aspect * local.z);
            float ndc_y = local.y * Focal / local.z;
            return new Vector3((ndc_x + 1) * 0.5f * Screen.width, (ndc_y + 1) * 0.5f * Screen.height, local.z);
        }

        /// <summary>
        /// The ray through a screen point, starting on the near plane.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 inScreenPoint)
        {
            float ndc_x = inScreenPoint.x / Screen.width * 2 - 1;
            float ndc_y = inScreenPoint.y / Screen.height * 2 - 1;
            Vector3 local = new Vector3(ndc_x * Aspect / Focal, ndc_y / Focal, 1.0f);
            return new Ray(transform.position + transform.rotation * (local * nearClipPlane), transform.rotation * local);
        }
    }
}

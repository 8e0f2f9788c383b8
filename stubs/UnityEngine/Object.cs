// Stands in for the Unity engine: scene objects and components (nothing is rendered).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Object flags; kept only as values.</summary>
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSave = 4,
        NotEditable = 8,
        HideAndDontSave = 13
    }

    /// <summary>Base of the engine's objects.</summary>
    public class Object
    {
        public string name;
        public HideFlags hideFlags;

        /// <summary>Destroys an object: a game object loses its components.</summary>
        public static void Destroy(Object obj)
        {
            GameObject gameObject = obj as GameObject;
            if (gameObject != null)
            {
                gameObject.m_Components.Clear();
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
        }
    }

    /// <summary>A scene object holding components.</summary>
    public class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        public readonly Transform transform = new Transform();

        public GameObject(string name)
        {
            this.name = name;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.m_GameObject = this;
            m_Components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in m_Components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return null;
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public Camera camera
        {
            get { return GetComponent<Camera>(); }
        }
    }

    /// <summary>A part of a game object.</summary>
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return m_GameObject.transform; }
        }

        public Camera camera
        {
            get { return m_GameObject.GetComponent<Camera>(); }
        }
    }

    /// <summary>A component that can be switched off.</summary>
    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    /// <summary>Base of the scripts.</summary>
    public class MonoBehaviour : Behaviour
    {
        public static void print(object message)
        {
            Console.WriteLine(message);
        }
    }

    /// <summary>Position, scale and rotation of a game object.</summary>
    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 eulerAngles;

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            eulerAngles = new Vector3(eulerAngles.x + xAngle, eulerAngles.y + yAngle, eulerAngles.z + zAngle);
        }
    }

    /// <summary>Draws a mesh; here it draws nothing.</summary>
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>Holds the mesh of a game object.</summary>
    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    /// <summary>A camera; Render draws nothing.</summary>
    public class Camera : Behaviour
    {
        public float farClipPlane;
        public float nearClipPlane;
        public float orthographicSize;
        public bool isOrthoGraphic;
        public Color backgroundColor;
        public RenderTexture targetTexture;

        public void Render()
        {
        }
    }

    /// <summary>Scene-wide render settings.</summary>
    public static class RenderSettings
    {
        public static Color ambientLight;
    }
}

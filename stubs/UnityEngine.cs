// Stand-in for the Unity engine: a plain replacement of the UnityEngine and UnityEngine.UI parts that the plug-in calls,
// plus what the host's part needs to lay out a scene. It renders nothing.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Component
    {
        public GameObject gameObject;
    }

    public class MonoBehaviour : Component
    {
    }

    public class GameObject
    {
        private static readonly List<GameObject> liveObjects = new List<GameObject>();
        private readonly List<Component> components = new List<Component>();
        public string name;

        public GameObject(string name)
        {
            this.name = name;
            liveObjects.Add(this);
        }

        // finds a live object by its scene path, which the host gives it as its name
        public static GameObject Find(string name)
        {
            return liveObjects.Find(liveObject => liveObject.name == name);
        }

        public static void Destroy(GameObject gameObject)
        {
            // Removes at once; Unity's Destroy waits until the end of the frame.
            liveObjects.Remove(gameObject);
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return null;
        }

        // attaches a new T and calls its Awake, public or not, as the engine does
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }
    }

    public static class Mathf
    {
        public static int FloorToInt(float f)
        {
            return (int)Math.Floor(f);
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        // the upper bound is excluded
        public static int Range(int minInclusive, int maxExclusive)
        {
            return random.Next(minInclusive, maxExclusive);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        private string m_Text = "";

        public string text
        {
            get { return m_Text; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_Text = value; }
        }
    }
}

// Stand-in for UnityEngine.GameObject: a named object with its transform and components.
// An asset (a bundle's or the game's prefab) is no part of the scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
        }

        public Transform transform { get; }

        public GameObject gameObject => this;

        public Scene scene => new Scene(!isAsset && all.Contains(this));

        /// <summary>
        /// Unity derives this from the active flags of the object and its parents; here it only
        /// reflects scene membership.
        /// </summary>
        public bool activeInHierarchy => scene.isLoaded;

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Constructs the component and runs its Awake, private or not, at once, as Unity does.
        /// </summary>
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            // Unity runs Awake only on active objects and then OnEnable; this stub always runs
            // just the most-derived Awake.
            for (var t = type; t != null; t = t.BaseType)
            {
                var awake = t.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (awake != null)
                {
                    awake.Invoke(component, null);
                    break;
                }
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        internal void MarkAsset()
        {
            isAsset = true;
            foreach (var child in transform.children)
            {
                child.gameObject.MarkAsset();
            }
        }

        private void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public readonly struct Scene
    {
        internal Scene(bool loaded)
        {
            isLoaded = loaded;
        }

        public bool isLoaded { get; }

        public bool IsValid()
        {
            return isLoaded;
        }
    }
}

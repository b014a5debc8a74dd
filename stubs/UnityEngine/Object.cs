// Stand-in for UnityEngine.Object: the engine's base of every object, with the scene's bookkeeping.
// Every object made is kept in one list; scene objects are those that are no asset.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal static readonly List<Object> all = new List<Object>();

        public Object()
        {
            all.Add(this);
        }

        public virtual string name { get; set; } = "";

        public HideFlags hideFlags { get; set; }

        /// <summary>
        /// Clones the hierarchy into the scene: a new component of each type, children by their names.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var clone = Clone(original, null);
            clone.name = original.name + "(Clone)";
            clone.transform.position = position;
            return clone;
        }

        private static GameObject Clone(GameObject original, Transform? parent)
        {
            var copy = new GameObject(original.name);
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localEulerAngles = original.transform.localEulerAngles;
            foreach (var child in original.transform.children.ToArray())
            {
                Clone(child.gameObject, copy.transform);
            }
            foreach (var component in original.components.Where(c => !(c is Transform)).ToArray())
            {
                copy.AddComponent(component.GetType());
            }
            return copy;
        }

        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                gameObject.transform.parent = null;
                foreach (var child in gameObject.transform.children.ToArray())
                {
                    Destroy(child.gameObject);
                }
                all.RemoveAll(o => o == gameObject || (o is Component c && c.gameObject == gameObject));
            }
            else
            {
                all.Remove(obj);
            }
        }

        /// <summary>
        /// Active objects of the scene only, never assets or prefabs.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return all.OfType<T>().Where(o => o is GameObject g ? g.activeInHierarchy : o is Component c && c.gameObject.activeInHierarchy).ToArray();
        }

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
        {
            return FindObjectsOfType<T>();
        }
    }

    public enum FindObjectsSortMode
    {
        None
    }

    [System.Flags]
    public enum HideFlags
    {
        None = 0,
        DontUnloadUnusedAsset = 32,
        HideAndDontSave = 61
    }
}

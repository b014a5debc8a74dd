// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: parts of a GameObject.
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; } = null!;

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Unlike Unity, destroying this behaviour or its object never stops the routine.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return new Coroutine(routine);
        }
    }
}

// Stand-in for UnityEngine.Transform: the hierarchy, positions and angles of a GameObject.
// Positions add up along the parents; a parent's rotation is not applied to its children.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform? parentTransform;
        private Vector3 eulerAngles;

        public Transform? parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                // A child of an asset is part of that asset.
                if (value != null && value.gameObject.isAsset)
                {
                    gameObject.MarkAsset();
                }
            }
        }

        public Vector3 localPosition { get; set; }

        public Vector3 position
        {
            get => (parentTransform?.position ?? Vector3.zero) + localPosition;
            set => localPosition = value - (parentTransform?.position ?? Vector3.zero);
        }

        /// <summary>
        /// Read back in 0..360, as Unity does.
        /// </summary>
        public Vector3 localEulerAngles
        {
            get => eulerAngles;
            set => eulerAngles = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z));
        }

        /// <summary>
        /// The local up axis, turned by the angles in Unity's order: Z, then X, then Y.
        /// </summary>
        public Vector3 up
        {
            get
            {
                double x = eulerAngles.x * Math.PI / 180, y = eulerAngles.y * Math.PI / 180, z = eulerAngles.z * Math.PI / 180;
                return new Vector3(
                    (float)(-Math.Sin(z) * Math.Cos(y) + Math.Cos(z) * Math.Sin(x) * Math.Sin(y)),
                    (float)(Math.Cos(z) * Math.Cos(x)),
                    (float)(Math.Sin(z) * Math.Sin(y) + Math.Cos(z) * Math.Sin(x) * Math.Cos(y)));
            }
        }

        /// <summary>
        /// Finds a descendant by a path of names such as "a/b/c".
        /// </summary>
        public Transform? Find(string path)
        {
            Transform? found = this;
            foreach (var part in path.Split('/'))
            {
                found = found.children.FirstOrDefault(c => c.name == part);
                if (found == null)
                {
                    return null;
                }
            }
            return found;
        }

        private static float Wrap(float angle)
        {
            return ((angle % 360f) + 360f) % 360f;
        }
    }
}

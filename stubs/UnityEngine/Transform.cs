// Stand-in for Unity's Transform and RectTransform: a hierarchy with local position, rotation
// about z (the game is 2D) and scale; world values go through the parent chain. A
// RectTransform's anchored position is its local position.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Vector3 localEuler;
        internal Vector3 localScl = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return parentTransform == null ? this : parentTransform.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 pos = position, scale = lossyScale;
            float rotZ = WorldRotation();
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                localEuler.z = rotZ - (newParent == null ? 0 : newParent.WorldRotation());
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                localScl = new Vector3(Divide(scale.x, ps.x), Divide(scale.y, ps.y), Divide(scale.z, ps.z));
            }
            Engine.RefreshTree(go);
        }

        static float Divide(float a, float b)
        {
            return b == 0 ? a : a / b;
        }

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        public Vector3 localScale
        {
            get { return localScl; }
            set { localScl = value; }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
            set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Vector3 eulerAngles
        {
            get { return Normalized(new Vector3(localEuler.x, localEuler.y, WorldRotation())); }
            set { localEuler = new Vector3(value.x, value.y, value.z - (parentTransform == null ? 0 : parentTransform.WorldRotation())); }
        }

        public Vector3 lossyScale
        {
            get
            {
                if (parentTransform == null)
                    return localScl;
                Vector3 p = parentTransform.lossyScale;
                return new Vector3(p.x * localScl.x, p.y * localScl.y, p.z * localScl.z);
            }
        }

        internal float WorldRotation()
        {
            return localEuler.z + (parentTransform == null ? 0 : parentTransform.WorldRotation());
        }

        static Vector3 Normalized(Vector3 e)
        {
            return new Vector3(Wrap(e.x), Wrap(e.y), Wrap(e.z));
        }

        static float Wrap(float angle)
        {
            angle %= 360f;
            return angle < 0 ? angle + 360f : angle;
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            float rad = localEuler.z * Mathf.Deg2Rad;
            float x = p.x * localScl.x, y = p.y * localScl.y;
            var local = new Vector3(x * Mathf.Cos(rad) - y * Mathf.Sin(rad) + localPos.x, x * Mathf.Sin(rad) + y * Mathf.Cos(rad) + localPos.y, p.z * localScl.z + localPos.z);
            return parentTransform == null ? local : parentTransform.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentTransform != null)
                p = parentTransform.InverseTransformPoint(p);
            float rad = -localEuler.z * Mathf.Deg2Rad;
            float x = p.x - localPos.x, y = p.y - localPos.y;
            return new Vector3(Divide(x * Mathf.Cos(rad) - y * Mathf.Sin(rad), localScl.x), Divide(x * Mathf.Sin(rad) + y * Mathf.Cos(rad), localScl.y), Divide(p.z - localPos.z, localScl.z));
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);

        public Vector2 anchoredPosition
        {
            get { return localPos; }
            set { localPos = new Vector3(value.x, value.y, localPos.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return localPos; }
            set { localPos = value; }
        }

        public Rect rect
        {
            get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); }
        }
    }
}

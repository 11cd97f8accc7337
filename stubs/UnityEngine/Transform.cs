// Stand-in for the engine's Transform and RectTransform: a parent/child tree with local position,
// rotation and scale, and world values worked out through the parents.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPositionValue;
        Quaternion localRotationValue = Quaternion.identity;
        Vector3 localScaleValue = Vector3.one;

        internal void CopyFrom(Transform other)
        {
            localPositionValue = other.localPositionValue;
            localRotationValue = other.localRotationValue;
            localScaleValue = other.localScaleValue;
            if (this is RectTransform r && other is RectTransform o) r.CopyRect(o);
        }

        public Transform parent { get { return parentValue; } set { SetParent(value, true); } }
        public Transform root { get { var t = this; while (t.parentValue != null) t = t.parentValue; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
        public void SetSiblingIndex(int index)
        {
            // A transform with no parent keeps its place here, while Unity also reorders root
            // objects among the scene's roots.
            if (parentValue == null) return;
            parentValue.children.Remove(this);
            parentValue.children.Insert(System.Math.Max(0, System.Math.Min(index, parentValue.children.Count)), this);
        }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentValue) return;
            var before = gameObject.activeInHierarchy ? Engine.ActiveBehaviours(gameObject) : new List<MonoBehaviour>();
            var worldPos = position; var worldScale = lossyScale; var worldRot = rotation;
            parentValue?.children.Remove(this);
            parentValue = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                var ps = parentValue == null ? Vector3.one : parentValue.lossyScale;
                localScaleValue = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }
            if (before.Count > 0 || gameObject.activeInHierarchy) Engine.ActivationChanged(gameObject, before);
        }
        static float Div(float a, float b) { return b == 0 ? a : a / b; }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part || c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string path) { return Find(path); }

        public Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; } }
        public Quaternion localRotation { get { return localRotationValue; } set { localRotationValue = value; } }
        public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; } }
        public Vector3 localEulerAngles { get { return localRotationValue.eulerAngles; } set { localRotationValue = Quaternion.Euler(value); } }
        public Vector3 lossyScale
        {
            get
            {
                var s = parentValue == null ? Vector3.one : parentValue.lossyScale;
                return new Vector3(s.x * localScaleValue.x, s.y * localScaleValue.y, s.z * localScaleValue.z);
            }
        }
        public Quaternion rotation
        {
            get { return parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue; }
            set { localRotationValue = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }
        public Vector3 position
        {
            get { return parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
            set { localPositionValue = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            var s = Vector3.Scale(p, localScaleValue);
            var local = localRotationValue * s + localPositionValue;
            return parentValue == null ? local : parentValue.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = parentValue == null ? p : parentValue.InverseTransformPoint(p);
            var r = Quaternion.Inverse(localRotationValue) * (local - localPositionValue);
            return new Vector3(Div(r.x, localScaleValue.x), Div(r.y, localScaleValue.y), Div(r.z, localScaleValue.z));
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Here anchoredPosition is simply the x and y of localPosition, while Unity measures it
        /// from the anchors, so the two agree there only in some anchor layouts.
        /// </summary>
        public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// In this stub offsetMin is a plain stored value, while setting it in Unity moves the
        /// rectangle's lower-left edge by changing anchoredPosition and sizeDelta.
        /// </summary>
        public Vector2 offsetMin { get; set; }
        /// <summary>
        /// The size here is sizeDelta alone, while Unity also adds the span between the anchors to
        /// it.
        /// </summary>
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
        internal void CopyRect(RectTransform o)
        {
            sizeDelta = o.sizeDelta; pivot = o.pivot; offsetMin = o.offsetMin;
        }
    }
}

// Stand-in for UnityEngine (core): Transform (a real tree with position/rotation/scale maths) and RectTransform.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Transform and RectTransform as a real parent-child tree. Each node stores its local
    /// position, rotation and scale. World values, matrices and point conversions are derived on
    /// each call by walking up through the parents, and reparenting goes through Core.SetParent.
    /// </summary>
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform par;
        internal readonly List<Transform> kids = new();
        protected Transform() { }

        public Transform parent { get => par; set => SetParent(value); }
        public Transform root { get { var t = this; while (t.par is { } p) t = p; return t; } }
        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];
        public bool hasChanged { get; set; }
        public Vector3 localPosition { get => lp; set { lp = value; hasChanged = true; } }
        public Quaternion localRotation { get => lr; set { lr = value; hasChanged = true; } }
        public Vector3 localScale { get => ls; set { ls = value; hasChanged = true; } }
        public Vector3 position { get => par is { } p ? p.TransformPoint(lp) : lp; set => localPosition = par is { } p ? p.InverseTransformPoint(value) : value; }
        public Quaternion rotation { get => par is { } p ? p.rotation * lr : lr; set => localRotation = par is { } p ? Quaternion.Inverse(p.rotation) * value : value; }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => par is { } p ? Vector3.Scale(p.lossyScale, ls) : ls;
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Matrix4x4 localToWorldMatrix => par is { } p ? p.localToWorldMatrix * Matrix4x4.TRS(lp, lr, ls) : Matrix4x4.TRS(lp, lr, ls);
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays) => Core.SetParent(this, p, worldPositionStays);
        public void SetPositionAndRotation(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }
        public void SetLocalPositionAndRotation(Vector3 localPosition, Quaternion localRotation) { lp = localPosition; lr = localRotation; hasChanged = true; }

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);
        public void Translate(Vector3 translation, Space relativeTo) => position += relativeTo == Space.World ? translation : TransformDirection(translation);
        public void Translate(float x, float y, float z, Space relativeTo = Space.Self) => Translate(new Vector3(x, y, z), relativeTo);
        public void Translate(Vector3 translation, Transform relativeTo) => position += relativeTo ? relativeTo.TransformDirection(translation) : translation;
        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        { var q = Quaternion.Euler(eulers); if (relativeTo == Space.Self) localRotation = lr * q; else rotation = q * rotation; }
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) => Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        { if (relativeTo == Space.Self) localRotation = lr * Quaternion.AngleAxis(angle, axis); else rotation = Quaternion.AngleAxis(angle, axis) * rotation; }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        { var q = Quaternion.AngleAxis(angle, axis); position = point + q * (position - point); rotation = q * rotation; }
        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp) { var d = worldPosition - position; if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, worldUp); }

        public Vector3 TransformPoint(Vector3 p) { var q = lp + lr * Vector3.Scale(ls, p); return par is { } t ? t.TransformPoint(q) : q; }
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 TransformDirection(float x, float y, float z) => TransformDirection(new Vector3(x, y, z));
        public Vector3 TransformVector(Vector3 v) { var q = lr * Vector3.Scale(ls, v); return par is { } t ? t.TransformVector(q) : q; }
        public Vector3 InverseTransformPoint(Vector3 p) { var q = par is { } t ? t.InverseTransformPoint(p) : p; return Div(Quaternion.Inverse(lr) * (q - lp), ls); }
        public Vector3 InverseTransformPoint(float x, float y, float z) => InverseTransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public Vector3 InverseTransformVector(Vector3 v) { var q = par is { } t ? t.InverseTransformVector(v) : v; return Div(Quaternion.Inverse(lr) * q, ls); }
        internal static Vector3 Div(Vector3 a, Vector3 s) => new(s.x == 0 ? 0 : a.x / s.x, s.y == 0 ? 0 : a.y / s.y, s.z == 0 ? 0 : a.z / s.z);

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/')) { t = t.kids.FirstOrDefault(k => !k.destroyed && k.name == part); if (t is null) return null; }
            return t;
        }
        public bool IsChildOf(Transform parent) { for (var t = this; t is not null; t = t.par) if (t == parent) return true; return false; }
        public int GetSiblingIndex() => par is { } p ? p.kids.IndexOf(this) : 0;
        public void SetSiblingIndex(int index) { if (par is not { } p) return; p.kids.Remove(this); p.kids.Insert(Mathf.Clamp(index, 0, p.kids.Count), this); }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void DetachChildren() { foreach (var k in kids.ToArray()) k.SetParent(null); }
        public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }
        public Vector2 anchorMin { get; set; } = new(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new(100, 100);
        /// <summary>
        /// The anchored position is read and written as the x and y of the local position here. In
        /// Unity it is measured from the anchor reference point, so the two differ whenever the
        /// anchors or the parent's pivot are not centred.
        /// </summary>
        public Vector2 anchoredPosition { get => new(lp.x, lp.y); set => localPosition = new Vector3(value.x, value.y, lp.z); }
        public Vector3 anchoredPosition3D { get => lp; set => localPosition = value; }
        public Vector2 offsetMin { get => anchoredPosition - Vector2.Scale(sizeDelta, pivot); set { var d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); } }
        public Vector2 offsetMax { get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); set { var d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); } }
        Vector2 ParentSize => par is RectTransform p ? p.rect.size : Vector2.zero;
        public Rect rect { get { var s = sizeDelta + Vector2.Scale(anchorMax - anchorMin, ParentSize); return new Rect(-pivot.x * s.x, -pivot.y * s.y, s.x, s.y); } }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        { var s = sizeDelta; int i = (int)axis; s[i] = size - ParentSize[i] * (anchorMax[i] - anchorMin[i]); sizeDelta = s; }
        public void GetLocalCorners(Vector3[] corners)
        { var r = rect; corners[0] = new Vector3(r.xMin, r.yMin); corners[1] = new Vector3(r.xMin, r.yMax); corners[2] = new Vector3(r.xMax, r.yMax); corners[3] = new Vector3(r.xMax, r.yMin); }
        public void GetWorldCorners(Vector3[] corners) { GetLocalCorners(corners); for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]); }
        /// <summary>
        /// This is empty here because rect is computed on every read, whereas Unity recomputes and
        /// caches the rectangle.
        /// </summary>
        public void ForceUpdateRectTransforms() { }
    }
}

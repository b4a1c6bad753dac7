// Stand-in for Unity's Transform and RectTransform: a parent/children hierarchy holding local position,
// rotation (kept as a quaternion in doubles) and scale; world position/rotation are composed from the
// parents. Setting parent keeps the world position, rotation and (axis-wise) scale. forward snaps values
// within 1e-6 of -1/0/1, so axis directions come back exact. The euler angles can only be set (nothing reads them).
// RectTransform: anchoredPosition is localPosition.x/y (centred anchors), rect.size is sizeDelta.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition;
        internal Quat m_localRotation = Quat.identity;
        internal Vector3 m_localScale = new Vector3(1f, 1f, 1f);

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get { return m_localPosition; }
            set { m_localPosition = value; }
        }

        public Vector3 position
        {
            get { return LocalToWorld(m_parent, m_localPosition); }
            set { m_localPosition = WorldToLocal(m_parent, value); }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; }
        }

        public Vector3 localEulerAngles
        {
            set { m_localRotation = Quat.Euler(value); }
        }

        public Vector3 eulerAngles
        {
            set { SetWorldRotation(Quat.Euler(value)); }
        }

        public Vector3 forward
        {
            get { return Quat.Snap(WorldRotation.Rotate(0, 0, 1)); }
            set { SetWorldRotation(Quat.LookRotation(value)); }
        }

        public Transform parent
        {
            get { return m_parent; }
            set
            {
                if ((object)value == m_parent)
                    return;
                var worldPos = position;
                var worldRot = WorldRotation;
                var lossy = LossyScale;
                bool before = m_gameObject.activeInHierarchy;
                if ((object)m_parent != null)
                    m_parent.m_children.Remove(this);
                m_parent = value;
                if ((object)value != null)
                    value.m_children.Add(this);
                m_localPosition = WorldToLocal(value, worldPos);
                m_localRotation = (object)value == null ? worldRot : value.WorldRotation.Inverse() * worldRot;
                var ps = (object)value == null ? new Vector3(1f, 1f, 1f) : value.LossyScale;
                m_localScale = new Vector3(Div(lossy.x, ps.x), Div(lossy.y, ps.y), Div(lossy.z, ps.z));
                bool after = m_gameObject.activeInHierarchy;
                if (before != after)
                    PlayerLoop.HierarchyActiveChanged(m_gameObject, after);
            }
        }

        public int childCount
        {
            get { return m_children.Count; }
        }

        public Transform GetChild(int index)
        {
            // An index out of range throws the list's ArgumentOutOfRangeException in this stub,
            // whereas Unity throws its own "child out of bounds" exception.
            return m_children[index];
        }

        // Direct child by name; null when absent.
        public Transform Find(string n)
        {
            // Only the names of direct children are compared, so a path such as "a/b" finds
            // nothing here, unlike Unity, whose Find follows each segment of the path down the
            // hierarchy.
            foreach (var c in m_children)
            {
                if (c.name == n)
                    return c;
            }
            return null;
        }

        public void LookAt(Vector3 worldPosition)
        {
            var dir = worldPosition - position;
            if (dir.x == 0f && dir.y == 0f && dir.z == 0f)
                return;
            SetWorldRotation(Quat.LookRotation(dir));
        }

        public void Rotate(Vector3 axis, float angle)
        {
            m_localRotation = m_localRotation * Quat.AngleAxis(angle, axis);
        }

        internal Quat WorldRotation
        {
            get { return (object)m_parent == null ? m_localRotation : m_parent.WorldRotation * m_localRotation; }
        }

        void SetWorldRotation(Quat world)
        {
            m_localRotation = (object)m_parent == null ? world : m_parent.WorldRotation.Inverse() * world;
        }

        Vector3 LossyScale
        {
            get
            {
                var s = m_localScale;
                for (var p = m_parent; (object)p != null; p = p.m_parent)
                    s = new Vector3(s.x * p.m_localScale.x, s.y * p.m_localScale.y, s.z * p.m_localScale.z);
                return s;
            }
        }

        static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        static Vector3 LocalToWorld(Transform p, Vector3 v)
        {
            for (; (object)p != null; p = p.m_parent)
            {
                var scaled = new Vector3(v.x * p.m_localScale.x, v.y * p.m_localScale.y, v.z * p.m_localScale.z);
                var r = p.m_localRotation.Rotate(scaled.x, scaled.y, scaled.z);
                v = new Vector3(r.x + p.m_localPosition.x, r.y + p.m_localPosition.y, r.z + p.m_localPosition.z);
            }
            return v;
        }

        static Vector3 WorldToLocal(Transform p, Vector3 w)
        {
            if ((object)p == null)
                return w;
            var v = WorldToLocal(p.m_parent, w);
            var r = p.m_localRotation.Inverse().Rotate(v.x - p.m_localPosition.x, v.y - p.m_localPosition.y,
                v.z - p.m_localPosition.z);
            return new Vector3(Div(r.x, p.m_localScale.x), Div(r.y, p.m_localScale.y), Div(r.z, p.m_localScale.z));
        }
    }

    public sealed class RectTransform : Transform
    {
        internal RectTransform()
        {
        }

        public Vector2 sizeDelta { get; set; }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(m_localPosition.x, m_localPosition.y); }
            set { m_localPosition = new Vector3(value.x, value.y, m_localPosition.z); }
        }

        public Rect rect
        {
            // The rect is always centred on the local origin, as if the pivot were (0.5, 0.5);
            // Unity places it by the transform's actual pivot.
            get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); }
        }
    }

    // Rotation quaternion in doubles (Unity's Quaternion is not used by the game, so it stays internal).
    internal struct Quat
    {
        public double x, y, z, w;

        public static readonly Quat identity = new Quat(0, 0, 0, 1);

        public Quat(double x, double y, double z, double w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quat operator *(Quat a, Quat b)
        {
            return new Quat(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public Quat Inverse()
        {
            double n = x * x + y * y + z * z + w * w;
            if (n == 0)
                return identity;
            return new Quat(-x / n, -y / n, -z / n, w / n);
        }

        public Vector3 Rotate(double vx, double vy, double vz)
        {
            // t = 2 * cross(q.xyz, v); v' = v + w * t + cross(q.xyz, t)
            double tx = 2 * (y * vz - z * vy);
            double ty = 2 * (z * vx - x * vz);
            double tz = 2 * (x * vy - y * vx);
            return new Vector3(
                (float)(vx + w * tx + (y * tz - z * ty)),
                (float)(vy + w * ty + (z * tx - x * tz)),
                (float)(vz + w * tz + (x * ty - y * tx)));
        }

        public static Quat AngleAxis(double degrees, Vector3 axis)
        {
            double len = Math.Sqrt((double)axis.x * axis.x + (double)axis.y * axis.y + (double)axis.z * axis.z);
            if (len == 0)
                return identity;
            double half = degrees * Math.PI / 360.0;
            double s = Math.Sin(half) / len;
            return new Quat(axis.x * s, axis.y * s, axis.z * s, Math.Cos(half));
        }

        // Unity's order: z first, then x, then y (q = qy * qx * qz).
        public static Quat Euler(Vector3 e)
        {
            return AngleAxis(e.y, new Vector3(0f, 1f, 0f)) * AngleAxis(e.x, new Vector3(1f, 0f, 0f))
                * AngleAxis(e.z, new Vector3(0f, 0f, 1f));
        }

        public static Quat LookRotation(Vector3 forward)
        {
            double fx = forward.x, fy = forward.y, fz = forward.z;
            double len = Math.Sqrt(fx * fx + fy * fy + fz * fz);
            if (len < 1e-12)
                return identity;
            fx /= len;
            fy /= len;
            fz /= len;
            // right = cross(up, f) with up = (0, 1, 0)
            double rx = fz, ry = 0, rz = -fx;
            double rlen = Math.Sqrt(rx * rx + rz * rz);
            if (rlen < 1e-9)
            {
                // Looking straight up or down: rotate about x.
                return AngleAxis(fy > 0 ? -90 : 90, new Vector3(1f, 0f, 0f));
            }
            rx /= rlen;
            rz /= rlen;
            // up' = cross(f, right)
            double ux = fy * rz - fz * ry, uy = fz * rx - fx * rz, uz = fx * ry - fy * rx;
            // Matrix columns: right, up', forward.
            double m00 = rx, m10 = ry, m20 = rz;
            double m01 = ux, m11 = uy, m21 = uz;
            double m02 = fx, m12 = fy, m22 = fz;
            double trace = m00 + m11 + m22;
            if (trace > 0)
            {
                double s = Math.Sqrt(trace + 1) * 2;
                return new Quat((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, s / 4);
            }
            if (m00 > m11 && m00 > m22)
            {
                double s = Math.Sqrt(1 + m00 - m11 - m22) * 2;
                return new Quat(s / 4, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
            }
            if (m11 > m22)
            {
                double s = Math.Sqrt(1 + m11 - m00 - m22) * 2;
                return new Quat((m01 + m10) / s, s / 4, (m12 + m21) / s, (m02 - m20) / s);
            }
            double s2 = Math.Sqrt(1 + m22 - m00 - m11) * 2;
            return new Quat((m02 + m20) / s2, (m12 + m21) / s2, s2 / 4, (m10 - m01) / s2);
        }

        public static Vector3 Snap(Vector3 v)
        {
            return new Vector3(Snap(v.x), Snap(v.y), Snap(v.z));
        }

        static float Snap(float f)
        {
            if (Math.Abs(f) < 1e-6f)
                return 0f;
            if (Math.Abs(f - 1f) < 1e-6f)
                return 1f;
            if (Math.Abs(f + 1f) < 1e-6f)
                return -1f;
            return f;
        }
    }
}

// Stand-in for Unity's scene components: Camera (Camera.main lookup, perspective projection), Animator,
// Rigidbody, colliders, renderers (SpriteRenderer for the framework) and TextMesh. They only hold values; no
// rendering or animation runs (contacts of Rigidbody spheres: see Physics in Services.cs).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> s_cameras = new List<Camera>();

        public Camera()
        {
            s_cameras.Add(this);
        }

        // The first enabled, active Camera on a GameObject named "Main Camera", else the first enabled
        // active Camera; null when there is none.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var c in s_cameras)
                {
                    if (!c.m_alive || !c.enabled || !c.m_gameObject.activeInHierarchy)
                        continue;
                    if (c.m_gameObject.m_name == "Main Camera")
                        return c;
                    if (first == null)
                        first = c;
                }
                return first;
            }
        }

        // The screen the perspective cameras draw on (pixels) and their vertical field of view (degrees).
        internal const float ScreenWidth = 1080f, ScreenHeight = 1920f, FieldOfView = 60f;

        // An orthographic camera (the UI camera) maps a world point to itself: the canvas is laid out in screen units.
        public bool orthographic { get; set; }

        // Perspective: x, y in pixels from the bottom left, z the depth along the camera's forward.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            if (orthographic)
                return position;
            Vector3 p = transform.position;
            Vector3 v = transform.WorldRotation.Inverse().Rotate(position.x - p.x, position.y - p.y, position.z - p.z);
            float f = Focal();
            return new Vector3(ScreenWidth * 0.5f + v.x / v.z * f, ScreenHeight * 0.5f + v.y / v.z * f, v.z);
        }

        // The ray from the camera's position through the screen point (the inverse of WorldToScreenPoint).
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 d = transform.WorldRotation.Rotate(pos.x - ScreenWidth * 0.5f, pos.y - ScreenHeight * 0.5f, Focal());
            return new Ray(transform.position, d);
        }

        // Distance in pixels from the eye to the screen.
        static float Focal()
        {
            return ScreenHeight * 0.5f / (float)System.Math.Tan(FieldOfView * System.Math.PI / 360.0);
        }
    }

    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset)
        {
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
        }
    }

    [System.Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionX = 2,
        FreezePositionZ = 8,
        FreezeRotation = 112,
    }

    public class Rigidbody : Component
    {
        public RigidbodyConstraints constraints { get; set; }
        public bool useGravity { get; set; } = true;
        public float drag { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);
    }

    public class BoxCollider2D : Behaviour
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
    }

    // A model's own collider: the stand-in has no meshes, so it is taken as the unit tile the model stands on (a 1 x 1
    // square at the object's height, scale and rotation ignored). Raycasts hit it; it keeps no Rigidbody out.
    public class MeshCollider : Collider
    {
    }

    public class CharacterController : Collider
    {
    }

    public class Renderer : Component
    {
        public Material[] materials { get; set; } = new Material[0];
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }
}

// Stand-in for the Unity engine: the camera (a top-down view, world x, z to screen x, y),
// colliders with SphereCast, layers, renderers and the art assets (blank placeholders).
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        internal const float pixelsPerUnit = 20;
        // The first enabled camera on an active scene object tagged "MainCamera".
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3(Screen.width / 2f + (position.x - c.x) * pixelsPerUnit, Screen.height / 2f + (position.z - c.z) * pixelsPerUnit, c.y - position.y);
        }
    }

    public struct LayerMask
    {
        public static int NameToLayer(string layerName) => layerName == "Default" ? 0 : layerName == "Player" ? 8 : layerName == "AI" ? 9 : -1;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        internal float distance;
    }

    public static class Physics
    {
        // Nearest enabled collider of an active object on the masked layers that the moving sphere
        // touches; as in Unity, colliders the sphere overlaps at the start are not hit.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var d = direction.normalized;
            hitInfo = default;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & 1 << c.gameObject.layer) == 0) continue;
                var ls = c.transform.lossyScale;
                var cr = c is SphereCollider s ? s.radius * Math.Max(Math.Abs(ls.x), Math.Max(Math.Abs(ls.y), Math.Abs(ls.z))) : 0.5f;
                var oc = origin - c.transform.position;
                float b = Vector3.Dot(oc, d), q = oc.sqrMagnitude - (radius + cr) * (radius + cr), disc = b * b - q;
                if (q <= 0 || disc < 0) continue;
                var t = -b - (float)Math.Sqrt(disc);
                if (t < 0 || t > maxDistance || hitInfo.collider != null && t >= hitInfo.distance) continue;
                hitInfo = new RaycastHit { collider = c, distance = t };
            }
            return hitInfo.collider != null;
        }
    }

    public class Collider : Behaviour { }
    public sealed class SphereCollider : Collider { public float radius = 0.5f; }
    public class Collision { public Collider collider { get; internal set; } }

    public class Renderer : Behaviour { public Material[] materials = new Material[0]; }
    public sealed class MeshRenderer : Renderer { }
    public sealed class Material : Object { }
    public sealed class Sprite : Object { }
    public sealed class AudioClip : Object { }

    public sealed class GUIText : Behaviour { public string text; }
    public sealed class Canvas : Behaviour { }
    public sealed class CanvasGroup : Behaviour { }
}

// Stand-in for the Unity engine's Camera: projection state and viewport/screen/world conversions (left-handed, looking along +Z); Render keeps state only.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }

        float? m_Aspect;
        public float aspect { get => m_Aspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); set => m_Aspect = value; }

        int TargetWidth => targetTexture != null ? targetTexture.width : Screen.width;
        int TargetHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public Rect pixelRect
        {
            get
            {
                Rect r = rect;
                float x0 = Mathf.Clamp01(r.x), y0 = Mathf.Clamp01(r.y), x1 = Mathf.Clamp01(r.x + r.width), y1 = Mathf.Clamp01(r.y + r.height);
                return new Rect(x0 * TargetWidth, y0 * TargetHeight, (x1 - x0) * TargetWidth, (y1 - y0) * TargetHeight);
            }
        }
        public int pixelWidth => (int)Math.Round(pixelRect.width);
        public int pixelHeight => (int)Math.Round(pixelRect.height);

        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c == null || !c.enabled) continue;
                    if (c.gameObject.tag == "MainCamera") return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        public void Render() { }

        float HalfHeightAt(float z) => orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float hh = HalfHeightAt(v.z), hw = hh * aspect;
            Vector3 local = new Vector3((v.x * 2f - 1f) * hw, (v.y * 2f - 1f) * hh, v.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float hh = HalfHeightAt(local.z), hw = hh * aspect;
            if (Math.Abs(hh) < 1e-12f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / hw * 0.5f + 0.5f, local.y / hh * 0.5f + 0.5f, local.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 v)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 s)
        {
            Rect r = pixelRect;
            return new Vector3(r.width != 0f ? (s.x - r.x) / r.width : 0f, r.height != 0f ? (s.y - r.y) / r.height : 0f, s.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));

        public Ray ViewportPointToRay(Vector3 v)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.rotation * Vector3.forward : near - transform.position;
            return new Ray(near, dir);
        }

        public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewportPoint(s));
    }
}

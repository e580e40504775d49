// Stand-in for the engine's Camera: its settings and the real perspective / orthographic maths between world, viewport and screen; it renders nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum CameraClearFlags { Skybox = 1, Nothing = 4 }

    public class Camera : Behaviour
    {
        private float _aspect = -1f;

        public float fieldOfView { get; set; } = 60f;
        [Obsolete("use fieldOfView")]
        public float fov { get { return fieldOfView; } set { fieldOfView = value; } }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        [Obsolete("use nearClipPlane")]
        public float near { get { return nearClipPlane; } set { nearClipPlane = value; } }
        public float farClipPlane { get; set; } = 1000f;
        [Obsolete("use farClipPlane")]
        public float far { get { return farClipPlane; } set { farClipPlane = value; } }
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public RenderTexture targetTexture { get; set; }

        /// <summary>The viewport rectangle, in 0..1 of the screen.</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public Rect pixelRect
        {
            get
            {
                float w = (object)targetTexture != null ? targetTexture.width : Screen.width;
                float h = (object)targetTexture != null ? targetTexture.height : Screen.height;
                Rect r = rect;
                return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
            }
            set
            {
                float w = (object)targetTexture != null ? targetTexture.width : Screen.width;
                float h = (object)targetTexture != null ? targetTexture.height : Screen.height;
                rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
            }
        }

        public float aspect
        {
            get { if (_aspect > 0f) return _aspect; Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; }
            // Once set to a positive value, aspect no longer follows pixelRect. Unity undoes that
            // with ResetAspect, which this stub lacks.
            set { _aspect = value; }
        }

        public static Camera main
        {
            get
            {
                foreach (Camera c in Live()) if (c.gameObject.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        /// <summary>Sets the camera being rendered; nothing renders here and nothing reads it back.</summary>
        public static void SetupCurrent(Camera cur) { }

        private static List<Camera> Live()
        {
            List<Camera> r = new List<Camera>();
            foreach (GameObject g in Engine.LiveObjects())
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g._components) if (c is Camera cam && cam.enabled && !cam._destroyed) r.Add(cam);
            }
            r.Sort((a, b) => a.depth.CompareTo(b.depth));
            return r;
        }

        // ---- maths ----
        private void HalfSize(float z, out float halfW, out float halfH)
        {
            halfH = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f) * z;
            halfW = halfH * aspect;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float halfW, halfH;
            HalfSize(local.z, out halfW, out halfH);
            if (halfW == 0f || halfH == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(0.5f + local.x / (2f * halfW), 0.5f + local.y / (2f * halfH), local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfW, halfH;
            HalfSize(position.z, out halfW, out halfH);
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfW, (position.y - 0.5f) * 2f * halfH, position.z);
            Transform t = transform;
            return t.position + t.rotation * local;
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.width != 0f ? (position.x - p.x) / p.width : 0f, p.height != 0f ? (position.y - p.y) / p.height : 0f, position.z);
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.forward : origin - transform.position;
            return new Ray(origin, dir);
        }

        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
    }
}

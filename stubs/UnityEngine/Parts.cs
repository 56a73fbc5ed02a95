// Stand-in for Unity's renderer, audio, animation and 2D physics parts, and for the UI and
// EventSystem packages. No device, renderer or sound here: each part keeps what is set on it.
// Circle colliders are what the 2D trigger step in Engine measures.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class Material : Object
    {
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.tag == "MainCamera")
                        return c;
                return null;
            }
        }
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder;
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public float time;
        internal AudioClip lastOneShot;

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) => lastOneShot = clip;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        internal string state;

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
        public void Play(string stateName) => state = stateName;
    }

    public class TrailRenderer : Component
    {
        public Color startColor = Color.white;
        public Color endColor = Color.white;
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys = new GradientColorKey[0];
        public GradientAlphaKey[] alphaKeys = new GradientAlphaKey[0];

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }
    }

    public class ParticleSystem : Component
    {
        bool colorEnabled;
        Gradient colorGradient;

        public struct MinMaxGradient
        {
            public Gradient gradient;

            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient { gradient = gradient };
        }

        /// <summary>Like Unity's module: a handle whose setters write to the system.</summary>
        public struct ColorOverLifetimeModule
        {
            internal ParticleSystem system;

            public bool enabled
            {
                get { return system.colorEnabled; }
                set { system.colorEnabled = value; }
            }

            public MinMaxGradient color
            {
                get { return system.colorGradient; }
                set { system.colorGradient = value.gradient; }
            }
        }

        public ColorOverLifetimeModule colorOverLifetime
        {
            get { return new ColorOverLifetimeModule { system = this }; }
        }
    }

    public class Rigidbody2D : Component
    {
        public bool simulated = true;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal Vector3 WorldCenter() => transform.TransformPoint(offset);

        internal float WorldRadius()
        {
            Vector3 s = transform.lossyScale;
            return radius * System.Math.Max(System.Math.Abs(s.x), System.Math.Abs(s.y));
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;

        /// <summary>Sprites have no pixels here, so the size stays as set.</summary>
        public void SetNativeSize()
        {
        }
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
    }

    public class VerticalLayoutGroup : Behaviour
    {
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }
    }

    /// <summary>Hands touches to the UI while enabled; current is the enabled one.</summary>
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        void OnEnable()
        {
            current = this;
        }

        void OnDisable()
        {
            if (current == this)
                current = null;
        }
    }
}

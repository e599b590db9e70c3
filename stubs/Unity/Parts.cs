// Stand-in for Unity (UnityEngine, UnityEngine.UI): renderer, physics, audio and UI parts that only hold their
// state (nothing is drawn or played here), the camera's orthographic projection, and the inspector attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public class Camera : Behaviour {
        public float orthographicSize = 5;
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main {
            get {
                // Returns the first active, enabled camera of any tag; Unity's Camera.main takes
                // only a camera tagged MainCamera.
                foreach (GameObject go in Host.objects)
                    if (go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p) {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * orthographicSize * aspect,
                c.y + (p.y / Screen.height * 2 - 1) * orthographicSize, c.z + p.z);
        }
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class Texture2D : Object { }

    public class SpriteRenderer : Component {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class Material : Object {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
        public float GetFloat(string name) => floats.TryGetValue(name, out float f) ? f : 0;
        public void SetFloat(string name, float value) => floats[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : Color.clear;
        public void SetColor(string name, Color value) => colors[name] = value;
        public Texture2D GetTexture(string name) => textures.TryGetValue(name, out Texture2D t) ? t : null;
        public void SetTexture(string name, Texture2D value) => textures[name] = value;
    }

    public class MeshRenderer : Component {
        Material _material;
        public Material material { get => _material ??= new Material(); set => _material = value; }
    }

    public class ParticleSystem : Component {
        bool emitting = true;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public EmissionModule emission => new EmissionModule { system = this };

        public struct EmissionModule {
            internal ParticleSystem system;
            public bool enabled { get => system.emitting; set => system.emitting = value; }
        }
    }

    public class Animator : Behaviour {
        public float speed = 1;
        public readonly List<string> triggers = new List<string>();
        public void SetTrigger(string name) => triggers.Add(name);
    }

    public class BoxCollider : Behaviour { }

    public class AudioSource : Behaviour {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop; in Unity it turns false when a non-looping clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute {
        public Type type;
        public RequireComponent(Type type) { this.type = type; }
    }
}

namespace UnityEngine.UI {
    public class Button : Behaviour {
        public bool interactable = true;
    }

    public class Image : Behaviour {
        public float fillAmount = 1;
    }
}

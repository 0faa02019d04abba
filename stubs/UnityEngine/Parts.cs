// Stand-in for the engine's physics, animation, rendering, particle and audio components: they
// record what the game asks so that a host can read it back. Not the game.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A body that moves by its velocity and falls under gravity until it rests on the ground at y = 0.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public void MovePosition(Vector3 position) => transform.position = position;
        /// <summary>
        /// The mode is ignored: each call changes velocity by force / mass, like ForceMode.Impulse
        /// in Unity, where ForceMode.Force also scales by the time step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) => velocity += force / mass;

        internal void Step(float dt)
        {
            var p = transform.position + velocity * dt;
            if (p.y <= 0)
            {
                p.y = 0;
                velocity = Vector3.zero;
            }
            else velocity.y -= 9.81f * dt;
            transform.position = p;
        }
    }

    public class Collider : Component { }

    public class Collision
    {
        public GameObject gameObject;
    }

    public class Animator : Component
    {
        public string trigger;
        public readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public void SetTrigger(string name) => trigger = name;
        public void SetFloat(string name, float value) => floats[name] = value;
    }

    public class Material : Object { }
    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class RectTransform
    {
        public Vector2 sizeDelta;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public void Play() => isPlaying = true;
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool isPlaying;
        public AudioClip lastPlayedOnce;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        /// <summary>
        /// The volume scale is ignored, and only the last clip is kept.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) => lastPlayedOnce = clip;
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
        public readonly RectTransform rectTransform = new RectTransform();
        public float preferredHeight;
    }

    public class Button : Component
    {
        public bool interactable = true;
    }

    public class Text : Component
    {
        public string text = "";
    }
}

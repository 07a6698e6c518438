// Engine stand-in: the components, values and helpers that the scripts use, each doing only what
// the scripts ask of it. The screen is a plain renderer stand-in: it prints changed values.
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Made with new and named freely here, unlike Unity, where a sprite comes from Sprite.Create
    /// or an asset.
    /// </summary>
    public class Sprite : Object
    {
    }

    public record struct Color(float r, float g, float b, float a = 1f)
    {
        public static Color white => new Color(1f, 1f, 1f);
        public static Color yellow => new Color(1f, 0.92f, 0.016f);
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public int sortingOrder;

        internal override string Shown => sprite?.name ?? "";
    }

    public class Animator : Component
    {
        readonly List<(string clip, float time, string function)> events = new List<(string, float, string)>();

        /// <summary>The host attaches an event that a clip fires: the named message, the given seconds after the clip starts.</summary>
        public void AddEvent(string clip, float time, string function) => events.Add((clip, time, function));

        /// <summary>
        /// Only starts timers for the events added to that clip; unlike Unity, nothing is animated
        /// and no transition or parameter ever starts a clip.
        /// </summary>
        public void Play(string stateName)
        {
            foreach (var e in events.Where(e => e.clip == stateName))
            {
                Engine.StartCoroutine(gameObject, Fire(e.time, e.function));
            }
        }

        IEnumerator Fire(float time, string function)
        {
            yield return new WaitForSeconds(time);
            gameObject.SendMessage(function);
        }

        /// <summary>Only steers the clips, which the stand-in does not draw.</summary>
        public void SetBool(string name, bool value)
        {
        }
    }

    public class AudioSource : Component
    {
        public bool bypassEffects;
        public bool bypassListenerEffects;
        public bool bypassReverbZones;

        public bool isPlaying { get; private set; }

        public void Play() => Set(true, "play");
        public void Stop() => Set(false, "stop");
        public void Pause() => Set(false, "pause");

        void Set(bool playing, string what)
        {
            isPlaying = playing;
            Console.WriteLine($"{gameObject.name}: {what}");
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>The upper bound is left out.</summary>
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Mathf
    {
        public static float Floor(float f) => (float)Math.Floor(f);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
        public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class SerializeField : Attribute
    {
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public Color color = Color.white;

        internal override string Shown => text ?? "";
    }

    public class Image : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        float fill = 1f;

        public float fillAmount
        {
            get => fill;
            set => fill = Math.Clamp(value, 0f, 1f);
        }

        internal override string Shown => $"{sprite?.name} {(color == Color.white ? "" : color.ToString())}".Trim();
    }

    public class Button : Component
    {
        public Image image => GetComponent<Image>();
    }

    public class InputField : Component
    {
        public string text = "";
    }
}

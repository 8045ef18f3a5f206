// Stand-in for the Unity engine, which cannot run here: time, input, screen, cursor, and the
// state-only components (sprites, animator, camera, audio). Sounds go to a log the screen prints.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale = 1;
    }

    public enum KeyCode
    {
        Space, Alpha1, Alpha2, A, D, F, Q, S, W, UpArrow, DownArrow, RightArrow, LeftArrow,
    }

    /// <summary>
    /// Keys by KeyCode name and the buttons "Fire1" and "Fire2", held between the start's press and
    /// release commands; "down" and "up" last the first frame after them.
    /// </summary>
    public static class Input
    {
        public static Vector3 mousePosition;

        public static bool GetKey(KeyCode key) => Engine.held.Contains(key.ToString());
        public static bool GetKeyDown(KeyCode key) => Engine.down.Contains(key.ToString());
        public static bool GetButton(string buttonName) => Engine.held.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => Engine.down.Contains(buttonName);
        public static bool GetButtonUp(string buttonName) => Engine.up.Contains(buttonName);
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed list of five sizes, where Unity reports the sizes the display supports.
        /// </summary>
        public static Resolution[] resolutions =
        {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1280, height = 1024 },
            new Resolution { width = 1366, height = 768 },
            new Resolution { width = 1920, height = 1080 },
            new Resolution { width = 2560, height = 1080 },
        };
        public static Resolution currentResolution;
        public static bool fullScreen;

        public static int width => currentResolution.width;
        public static int height => currentResolution.height;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            currentResolution = new Resolution { width = width, height = height };
            fullScreen = fullscreen;
        }
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class GUI
    {
        /// <summary>
        /// Nothing is drawn: the stub only adds a line with the texture's name and rectangle to
        /// Engine.drawn, where Unity renders the texture during OnGUI.
        /// </summary>
        public static void DrawTexture(Rect position, Texture2D image) => Engine.drawn.Add($"{image?.name} at ({position.x:0}, {position.y:0}), {position.width:0} x {position.height:0}");
    }

    public class Event
    {
        public Vector2 mousePosition;

        // GUI coordinates: y points down from the top of the screen.
        public static Event current => new Event { mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y) };
    }

    public static class Application
    {
        /// <summary>
        /// Only sets Engine.quit, where Unity's built player closes the application.
        /// </summary>
        public static void Quit() => Engine.quit = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("error: " + message);
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForSecondsRealtime
    {
        internal float seconds;

        public WaitForSecondsRealtime(float time) => seconds = time;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// The bounds are dropped, where Unity's RangeAttribute keeps them in its min and max
        /// fields.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    /// <summary>
    /// Placeholder art: one character stands for the picture.
    /// </summary>
    public class Sprite : Object
    {
        public char glyph;
    }

    public class Texture2D : Object
    {
    }

    public class Font : Object
    {
    }

    public enum FontStyle
    {
        Normal, Bold, Italic, BoldAndItalic,
    }

    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight,
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public int sortingOrder;
    }

    public class Animator : Behaviour
    {
        public string state;
        Dictionary<string, float> floats = new Dictionary<string, float>();

        /// <summary>
        /// Only records the state name; no animation plays, unlike Unity's Animator.
        /// </summary>
        public void Play(string stateName) => state = stateName;
        public void SetFloat(string name, float value) => floats[name] = value;
    }

    /// <summary>
    /// An orthographic camera over the x-y plane; the screen prints what it sees.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public int cullingMask = -1;
        float? fixedAspect;

        public float aspect
        {
            get => fixedAspect ?? (float)Screen.width / Screen.height;
            set => fixedAspect = value;
        }

        public static Camera main => Engine.all<Camera>().FirstOrDefault(c => c.tag == "MainCamera");

        float unitsPerPixel => 2 * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 point)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (point.x - Screen.width / 2f) * unitsPerPixel, c.y + (point.y - Screen.height / 2f) * unitsPerPixel, c.z + point.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 point)
        {
            Vector3 c = transform.position;
            return new Vector3((point.x - c.x) / unitsPerPixel + Screen.width / 2f, (point.y - c.y) / unitsPerPixel + Screen.height / 2f, point.z - c.z);
        }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public enum AudioRolloffMode
    {
        Logarithmic, Linear, Custom,
    }

    /// <summary>
    /// The audio device is a log: a one-shot sound is written down when it starts, and a looping
    /// one is the music while it plays.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, maxDistance = 500, spatialBlend, dopplerLevel = 1;
        public bool loop;
        public AudioRolloffMode rolloffMode;
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
            if (!loop) Engine.sounds.Add($"{clip.name} {volume:0.##}");
        }

        public void Pause() => isPlaying = false;
        public void Stop() => isPlaying = false;
    }
}

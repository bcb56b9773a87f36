// Stand-in for the game engine, not the engine itself: its math, time, input, camera, 2D physics,
// media and UI, with only the members that src/ and the host example call.
using System;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3();

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public static float Distance(Vector3 a, Vector3 b)
        {
            return (a - b).magnitude;
        }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 way = target - current;
            float length = way.magnitude;
            return length <= maxDistanceDelta ? target : current + way * (maxDistanceDelta / length);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", x, y, z);
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2();
    }

    /// <summary>
    /// Carries a rotation as its angles.
    /// </summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion identity => new Quaternion();
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Time
    {
        /// <summary>
        /// A fixed 0.02 s in this stub, unlike Unity, where deltaTime is the measured time of the
        /// last frame.
        /// </summary>
        public static float deltaTime => 0.02f;
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        /// <summary>
        /// max is excluded.
        /// </summary>
        public static int Range(int min, int max)
        {
            return generator.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            // Max is never returned here, since NextDouble stays below 1, unlike Unity, whose
            // float Range includes max.
            return min + (float) generator.NextDouble() * (max - min);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            // Only sets a flag that the frame loop and the host check, unlike Unity, which closes
            // the player.
            Engine.Quit = true;
        }
    }

    /// <summary>
    /// Mouse button 0, set by the host between frames: Held and mousePosition in screen pixels.
    /// </summary>
    public static class Input
    {
        public static bool Held;
        public static Vector3 mousePosition;
        private static bool before, now;

        internal static void NextFrame()
        {
            before = now;
            now = Held;
        }

        /// <summary>
        /// Only button 0 exists here; any other button always reads as up, unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && now;

        public static bool GetMouseButtonDown(int button) => button == 0 && now && !before;

        public static bool GetMouseButtonUp(int button) => button == 0 && !now && before;
    }

    /// <summary>
    /// An orthographic camera: orthographicSize world units from its centre to the top of the screen.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public int pixelWidth = 800;
        public int pixelHeight = 600;

        /// <summary>
        /// The first Camera found in this stub, unlike Unity, which returns the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault();

        private float PixelsPerUnit => pixelHeight / (2 * orthographicSize);

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 centre = transform.position;
            return new Vector3(centre.x + (p.x - pixelWidth / 2f) / PixelsPerUnit, centre.y + (p.y - pixelHeight / 2f) / PixelsPerUnit, centre.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 centre = transform.position;
            return new Vector3((p.x - centre.x) * PixelsPerUnit + pixelWidth / 2f, (p.y - centre.y) * PixelsPerUnit + pixelHeight / 2f, p.z - centre.z);
        }
    }

    public class BoxCollider2D : Behaviour
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;

        public bool OverlapPoint(Vector2 point)
        {
            Vector3 centre = transform.position;
            // Ignores the object's rotation and scale, which Unity applies to the box.
            return Math.Abs(point.x - centre.x - offset.x) <= size.x / 2 && Math.Abs(point.y - centre.y - offset.y) <= size.y / 2;
        }
    }

    public struct RaycastHit2D
    {
        public BoxCollider2D collider;

        public Transform transform => collider ? collider.transform : null;
    }

    /// <summary>
    /// Only the zero direction is cast: the hit is the collider under the point nearest the camera
    /// (lowest z), a tie going to the one created last.
    /// </summary>
    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            return Raycast(origin, direction, float.PositiveInfinity, -1);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D hit = new RaycastHit2D();
            foreach(BoxCollider2D c in Object.FindObjectsOfType<BoxCollider2D>())
            {
                if(c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.OverlapPoint(origin)
                    && (hit.collider == null || c.transform.position.z <= hit.collider.transform.position.z))
                {
                    hit.collider = c;
                }
            }
            return hit;
        }
    }

    /// <summary>
    /// A blank placeholder picture.
    /// </summary>
    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    /// <summary>
    /// A blank placeholder sound.
    /// </summary>
    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Stores nothing in this stub, unlike Unity, which sets the animator parameter.
        /// </summary>
        public void SetBool(string name, bool value)
        {
        }
    }

    /// <summary>
    /// Its speaker prints a line for every play.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1;
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
            Debug.Log("sound: " + name + " plays " + clip);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            Debug.Log("sound: " + name + " plays " + clip + " once");
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class RawImage : Behaviour
    {
    }

    /// <summary>
    /// An on-screen button; the host presses it.
    /// </summary>
    public class Button : Behaviour
    {
        public System.Action onClick;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Engine.NextScene = sceneName;
        }
    }
}

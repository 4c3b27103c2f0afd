// Stand-in for Unity's assets (UnityEngine): Resources.Load reads Resources/ beside the build.
// .txt gives a TextAsset, .png a Texture2D or Sprite, .wav an AudioClip, .prefab a GameObject read
// from the text format of ../shared/DESIGN.md. AudioSource prints what it plays. Not Unity's code.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;

        public void Play()
        {
            Player.Print("sound", "play " + clip.name + (loop ? " (loop)" : string.Empty));
        }

        public void Stop()
        {
            Player.Print("sound", "stop " + (clip ? clip.name : string.Empty));
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            Player.Print("sound", "play " + oneShot.name);
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        /// <summary>
        /// A missing file gives null. Each load makes a new asset object named after the file.
        /// </summary>
        static Object Load(string path, Type type)
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            Object asset = null;
            // Unlike Unity, which loads assets packed into the build, this reads loose files and
            // tries .txt, .png, .wav and .prefab in that order, so the first extension found wins
            // when two files share a path.
            if (File.Exists(file + ".txt"))
            {
                asset = new TextAsset { text = File.ReadAllText(file + ".txt") };
            }
            else if (File.Exists(file + ".png"))
            {
                var png = File.ReadAllBytes(file + ".png");
                // A Sprite comes back empty, with no texture or size, and a Texture2D gets no
                // pixels: only the width and height from the PNG header's IHDR fields at bytes 16
                // and 20, big-endian.
                asset = type == typeof(Sprite) ? (Object)new Sprite() : new Texture2D
                {
                    width = BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)),
                    height = BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20))
                };
            }
            else if (File.Exists(file + ".wav"))
            {
                asset = new AudioClip();
            }
            else if (File.Exists(file + ".prefab"))
            {
                asset = LoadPrefab(File.ReadAllLines(file + ".prefab"));
            }

            if (asset != null)
            {
                asset.name = Path.GetFileName(path);
            }
            return asset;
        }

        /// <summary>
        /// Nothing is cached, so there is nothing to free.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }

        /// <summary>
        /// One object a line, two spaces of indent a level: name, component types, then field=value
        /// settings for the first component with that field (active=false for the object itself).
        /// </summary>
        static GameObject LoadPrefab(string[] lines)
        {
            var path = new List<GameObject>();
            var settings = new List<Tuple<GameObject, string, string>>();
            foreach (var line in lines.Where(l => l.Trim().Length > 0))
            {
                int depth = (line.Length - line.TrimStart().Length) / 2;
                var tokens = Regex.Matches(line.Trim(), "(\\w+)=(\"[^\"]*\"|\\S*)|\\S+");
                var go = new GameObject(tokens[0].Value, true);
                path.RemoveRange(depth, path.Count - depth);
                if (depth > 0)
                {
                    go.transform.SetParent(path[depth - 1].transform);
                }
                path.Add(go);

                foreach (Match token in tokens.Skip(1))
                {
                    if (token.Groups[1].Success)
                    {
                        settings.Add(Tuple.Create(go, token.Groups[1].Value, token.Groups[2].Value.Trim('"')));
                    }
                    else
                    {
                        go.Add(AppDomain.CurrentDomain.GetAssemblies()
                            .Where(a => a == typeof(Object).Assembly || a.GetReferencedAssemblies().Any(r => r.Name == typeof(Object).Assembly.GetName().Name))
                            .SelectMany(a => a.GetTypes()).First(t => t.Name == token.Value && typeof(Component).IsAssignableFrom(t)));
                    }
                }
            }

            // Settings are applied only after every line is read, so a field can name an object
            // that appears later in the file; active=false sets activeSelf directly rather than
            // through a component.
            foreach (var setting in settings)
            {
                if (setting.Item2 == "active")
                {
                    setting.Item1.activeSelf = bool.Parse(setting.Item3);
                    continue;
                }

                var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                var component = setting.Item1.components.First(c => c.GetType().GetField(setting.Item2, flags) != null);
                var field = component.GetType().GetField(setting.Item2, flags);
                field.SetValue(component, Parse(setting.Item3, field.FieldType, path[0]));
            }
            return path[0];
        }

        /// <summary>
        /// Numbers, strings, x,y vectors, comma lists for arrays, a child's name for a GameObject or
        /// Component, and a Resources path for any other asset.
        /// </summary>
        static object Parse(string value, Type type, GameObject root)
        {
            if (type.IsArray)
            {
                var items = value.Split(',').Select(v => Parse(v, type.GetElementType(), root)).ToArray();
                var array = Array.CreateInstance(type.GetElementType(), items.Length);
                Array.Copy(items, array, items.Length);
                return array;
            }
            if (type == typeof(Vector2) || type == typeof(Vector3))
            {
                var xy = value.Split(',').Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
                var vector = new Vector2(xy[0], xy[1]);
                return type == typeof(Vector2) ? (object)vector : (Vector3)vector;
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var go = root.GetComponentsInChildren<Transform>(true).First(t => t.name == value).gameObject;
                return type == typeof(GameObject) ? (object)go : go.components.First(type.IsInstanceOfType);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return Load(value, type);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}

// The host: the stand-in for the Unity player. It loads the menu and runs frames, taking one
// command a line from standard input or from the file named as its argument.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using GarnoLia.ThoseWhoCrawl;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Program
    {
        /// <summary>
        /// Scenes.Start loads the menu and runs its first frame before any command is read. The
        /// loop checks Engine.QuitRequested before each read, so a quit raised by one command ends
        /// the run without reading the next line.
        /// </summary>
        public static void Main(string[] args)
        {
            Scenes.Start();
            TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
            string line;
            while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
            {
                Run(line);
            }
        }

        /// <summary>
        /// Carries out one command: wait, press, release, axis, mouse, focus, apppause, call or
        /// status.
        /// </summary>
        public static void Run(string line)
        {
            // Removing empty entries lets words be separated by several spaces. Blank lines and
            // lines starting with # are neither echoed nor run.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return;
            }
            // Echoing the trimmed command with a "> " prefix places each command's output directly
            // after it.
            Console.WriteLine("> " + line.Trim());
            switch (words[0])
            {
                case "wait":
                    // "wait 3" runs three frames. A quit requested during a frame stops the count
                    // early.
                    for (int i = int.Parse(words[1]); i > 0 && !Engine.QuitRequested; i--)
                    {
                        Engine.Frame();
                    }
                    break;
                case "press":
                    Input.Press(words[1]);
                    break;
                case "release":
                    Input.Release(words[1]);
                    break;
                case "axis":
                    // Both axis and mouse values go through Number, so "0.5" parses the same under
                    // any locale.
                    Input.SetAxis(words[1], Number(words[2]));
                    break;
                case "mouse":
                    Input.SetMouse(Number(words[1]), Number(words[2]));
                    break;
                case "focus":
                    Engine.SetApplicationFocus(bool.Parse(words[1]));
                    break;
                case "apppause":
                    Engine.SetApplicationPause(bool.Parse(words[1]));
                    break;
                case "call":
                    // The words after the target are joined back with single spaces into one
                    // argument: "call A.B two words" passes "two words", and "call A.B" passes
                    // null.
                    Call(words[1], words.Length > 2 ? string.Join(" ", words, 2, words.Length - 2) : null);
                    break;
                case "status":
                    Status();
                    break;
                default:
                    Console.WriteLine("Unknown command: " + words[0]);
                    break;
            }
        }

        static float Number(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// What a UI control, an animation event or a context menu does: the public method on the
        /// component of that class, an active one first.
        /// </summary>
        static void Call(string target, string arg)
        {
            // The part before the dot names the component class given to Engine.Find. The part
            // after it names the public instance method. Only the first component found is used.
            string[] parts = target.Split('.');
            List<Component> found = Engine.Find(parts[0]);
            MethodInfo method = found.Count > 0 ? found[0].GetType().GetMethod(parts[1], BindingFlags.Public | BindingFlags.Instance) : null;
            if (method == null)
            {
                Console.WriteLine($"No {target} in the loaded scenes");
                return;
            }
            ParameterInfo[] ps = method.GetParameters();
            object[] args = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                // With no argument, each parameter takes its declared default. With one, the same
                // string is converted for every parameter, so "call A.B 3" to a method taking one
                // int passes 3.
                args[i] = arg == null ? ps[i].DefaultValue : Parse(arg, ps[i].ParameterType);
            }
            try
            {
                method.Invoke(found[0], args);
            }
            catch (TargetInvocationException e)
            {
                // As in Unity, an exception is logged and the game goes on.
                Debug.LogError(e.InnerException);
            }
        }

        /// <summary>
        /// Enum types parse by member name. Anything else goes through Convert.ChangeType with the
        /// invariant culture, so "true" becomes a bool and "2.5" a float.
        /// </summary>
        static object Parse(string s, Type type)
        {
            if (type.IsEnum)
            {
                return Enum.Parse(type, s);
            }
            return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
        }

        static void Status()
        {
            // Paused is reported as true exactly when Time.timeScale is zero. Time is printed to
            // two decimals.
            Console.WriteLine($"Scenes: {string.Join(", ", Engine.LoadedScenes)} (active {SceneManager.GetActiveScene().buildIndex}); time {Time.time:F2}; paused {Time.timeScale == 0}");
            // The player line appears only while a PlayerController is loaded, which Scenes
            // creates only in the game scene.
            PlayerController player = UnityEngine.Object.FindObjectOfType<PlayerController>();
            if (player != null)
            {
                Console.WriteLine($"Player at {player.transform.position}; knives {player.GetKnivesAvailable()}, durability {player.GetKniveDurability():F2}");
            }
            // The checkpoint is read from the PlayerPrefs key CHECKPOINT, or shown as "none" when
            // that key is absent.
            Console.WriteLine($"Saved checkpoint: {(PlayerPrefs.HasKey("CHECKPOINT") ? PlayerPrefs.GetInt("CHECKPOINT").ToString() : "none")}");
            // The tutorial text is found by object name among the loaded TextMeshProUGUI
            // components. The game scene's UI creates exactly one called "Tutorial".
            foreach (Component c in Engine.Find("TextMeshProUGUI"))
            {
                if (c.name == "Tutorial")
                {
                    TextMeshProUGUI text = (TextMeshProUGUI)c;
                    Console.WriteLine($"Tutorial: \"{text.text}\" (alpha {text.alpha:F2})");
                }
            }
        }
    }
}

/*
 * Drives the engine from a console and prints only what changes on screen. The constructor hooks
 * the engine's log and scene-loaded events, and Dispose unhooks them. Load, Frame and Do each move
 * the engine on and then call Show. Objects are addressed by path-like names, which Name rebuilds
 * from Engine.Objects() on every Find and every Show and which leave out prefab objects. The
 * screen map keeps the last reported state of each object, label and image, so Report prints a
 * line only when that state differs; the map is emptied when a scene loads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Plays the engine player's part on a console: runs the frames, does the typed actions and
    /// prints what the screen shows as it changes.
    /// </summary>
    public sealed class Host : IDisposable
    {
        readonly TextWriter output;
        /// <summary>
        /// Keyed by reference identity, so each object or component keeps its own entry whatever
        /// its name. The value is the last state Report stored: shown/hidden, label text or sprite
        /// name.
        /// </summary>
        readonly Dictionary<UnityEngine.Object, string> screen = new Dictionary<UnityEngine.Object, string>(ReferenceEqualityComparer.Instance);
        Dictionary<GameObject, string> names;

        public Host(TextWriter output)
        {
            this.output = output;
            // A method group makes a new delegate each time, but Dispose can still remove it
            // because delegates compare equal by target and method.
            Engine.Logged += output.WriteLine;
            Engine.SceneLoaded += OnSceneLoaded;
        }

        void OnSceneLoaded(string name)
        {
            screen.Clear();
            output.WriteLine("[scene] " + name);
        }

        public void Dispose()
        {
            Engine.Logged -= output.WriteLine;
            Engine.SceneLoaded -= OnSceneLoaded;
        }

        public void Load(string sceneName)
        {
            Engine.LoadScene(sceneName);
            Show();
        }

        public void Frame(float deltaTime)
        {
            Engine.Frame(deltaTime);
            Show();
        }

        /// <summary>Does one typed action; answers how many seconds to wait after it.</summary>
        public float Do(string line)
        {
            // Splits into at most three parts, so the last one keeps its inner spaces: "type
            // Chat.input hello there" gives the action, the object name and the text "hello
            // there".
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string rest = words.Length > 2 ? words[2] : "";
            float wait = 0f;
            // A click whose script throws, or an action on a missing object, is logged as the
            // engine logs a failing button, and the host goes on.
            Engine.Guard(() =>
            {
                switch (words.FirstOrDefault())
                {
                    case null:
                        break;
                    case "wait":
                        // Uses invariant culture, so "0.5" means half a second on any locale;
                        // Program holds back the next input line for that long.
                        wait = float.Parse(words[1], CultureInfo.InvariantCulture);
                        break;
                    case "quit":
                        Engine.QuitRequested = true;
                        break;
                    case "type":
                        Get<TMP_InputField>(words[1]).text = rest;
                        break;
                    case "toggle":
                        Get<Toggle>(words[1]).isOn = rest == "on";
                        break;
                    case "choose":
                        Get<TMP_Dropdown>(words[1]).value = int.Parse(rest);
                        break;
                    case "click":
                        // Passing null when no argument follows makes Click look for a method with
                        // no parameters.
                        Click(words[1], words.Length > 2 ? rest : null);
                        break;
                    case "press":
                        Press(words[1], rest);
                        break;
                    default:
                        output.WriteLine("unknown action: " + line);
                        break;
                }
            });
            Show();
            return wait;
        }

        public GameObject Find(string name)
        {
            Name();
            return names.FirstOrDefault(n => n.Value == name).Key
                ?? throw new ArgumentException("no object " + name);
        }

        public T Get<T>(string name)
        {
            return Find(name).GetComponent<T>() ?? throw new ArgumentException(name + " has no " + typeof(T).Name);
        }

        /// <summary>Does what a button wired to Class.Method in the scene does.</summary>
        void Click(string target, string arg)
        {
            // For "Home.Logout", dot is 4, so the class is "Home" and the method is "Logout". With
            // no dot the class name is empty, no script matches and the button is reported
            // missing.
            int dot = target.LastIndexOf('.');
            string className = target.Substring(0, Math.Max(dot, 0));
            // Searches only components on active objects, so a script on a hidden panel cannot be
            // clicked. The type is matched by its short name, and the first match wins.
            Component script = Engine.Objects().Where(go => go.activeInHierarchy)
                .SelectMany(go => go.components).FirstOrDefault(c => c.GetType().Name == className);
            // GetMethods returns only public methods, and the one picked must take exactly as many
            // parameters as arguments given, zero or one.
            MethodInfo method = script?.GetType().GetMethods().FirstOrDefault(m => m.Name == target.Substring(dot + 1) && m.GetParameters().Length == (arg == null ? 0 : 1));
            if (method == null)
            {
                output.WriteLine("no button for " + target);
                return;
            }
            method.Invoke(script, method.GetParameters().Select(p => Argument(p.ParameterType, arg)).ToArray());
        }

        object Argument(Type type, string arg)
        {
            // A GameObject or Component parameter is given by the object's name as Find knows it.
            // Other types are converted from the text with invariant culture, so "2.5" becomes 2.5
            // for a float.
            if (type == typeof(GameObject))
            {
                return Find(arg);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return Find(arg).GetComponent(type);
            }
            return Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
        }

        /// <summary>Presses the button under that object whose label reads label.</summary>
        void Press(string target, string label)
        {
            // A button's label is the first TMP_Text on it or under it. A matching button that is
            // not interactable is passed over with no line printed.
            Button button = Find(target).GetComponentsInChildren<Button>()
                .FirstOrDefault(b => b.GetComponentInChildren<TMP_Text>()?.text == label);
            if (button == null)
            {
                output.WriteLine($"no button '{label}' under {target}");
            }
            else if (button.interactable)
            {
                button.onClick.Invoke();
            }
        }

        /// <summary>Prints what changed on the screen since the last look.</summary>
        void Show()
        {
            Name();
            foreach (var (go, name) in names)
            {
                Transform parent = go.transform.parent;
                // Objects under an inactive parent are neither reported nor updated. Their stored
                // states stay frozen, so when the parent shows again only differences from before
                // are printed.
                if (parent != null && !parent.gameObject.activeInHierarchy)
                {
                    continue;
                }
                // Visibility is judged by activeSelf. A first sighting is stored without a line;
                // later flips print "name shown" or "name hidden".
                Report(go, go.activeSelf ? "shown" : "hidden", name + (go.activeSelf ? " shown" : " hidden"), false);
                if (!go.activeSelf)
                {
                    continue;
                }
                TMP_Text label = go.GetComponent<TMP_Text>();
                if (label != null)
                {
                    // A newly seen label prints only when it has text; after that every change
                    // prints, even a change to empty.
                    Report(label, label.text, name + ": " + label.text, label.text != "");
                }
                Image image = go.GetComponent<Image>();
                if (image != null)
                {
                    Report(image, image.sprite?.name, name + ": sprite " + image.sprite?.name, false);
                }
            }
        }

        void Report(UnityEngine.Object thing, string state, string line, bool printNew)
        {
            // For a known thing, prints when the state differs; for an unknown one, prints only if
            // printNew. Either way the state is stored. A label first seen with "" is stored
            // silently; a later "Welcome" differs and prints "name: Welcome".
            if (screen.TryGetValue(thing, out string before) ? before != state : printNew)
            {
                output.WriteLine(line);
            }
            screen[thing] = state;
        }

        /// <summary>
        /// An object is known by its name where that is unique in the scene, else by its parent's
        /// name and its own (or its place among siblings of the same name, e.g. Container/0/id).
        /// </summary>
        void Name()
        {
            List<GameObject> all = Engine.Objects().ToList();
            // The counts include prefab objects, so a scene object whose name also appears in a
            // prefab is treated as a duplicate.
            var counts = all.GroupBy(go => go.name).ToDictionary(g => g.Key, g => g.Count());
            names = new Dictionary<GameObject, string>(ReferenceEqualityComparer.Instance);
            foreach (GameObject go in all.Where(go => !IsPrefab(go)))
            {
                names[go] = NameOf(go, counts);
            }
        }

        static bool IsPrefab(GameObject go)
        {
            Transform root = go.transform;
            while (root.parent != null)
            {
                root = root.parent;
            }
            // Any root object with the prefab root's name counts, so all its descendants stay
            // unnamed and can be neither found nor shown.
            return root.gameObject.name == SceneBuilder.PrefabRoot;
        }

        string NameOf(GameObject go, Dictionary<string, int> counts)
        {
            // Copies are known by their place, whether one or many.
            bool copy = go.name.EndsWith("(Clone)");
            if (counts[go.name] == 1 && !copy)
            {
                return go.name;
            }
            Transform parent = go.transform.parent;
            var siblings = parent == null ? Engine.roots : parent.children.Select(t => t.gameObject).ToList();
            var same = siblings.Where(s => s.name == go.name).ToList();
            // The first "Row(Clone)" under a unique "Container" gets "Container/0". Its child "id"
            // is repeated across rows but single under that row, so it gets "Container/0/id". Root
            // objects whose names clash get only their place, such as "1".
            string own = same.Count == 1 && !copy ? go.name : same.IndexOf(go).ToString();
            return parent == null ? own : (names.TryGetValue(parent.gameObject, out string p) ? p : NameOf(parent.gameObject, counts)) + "/" + own;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Does what the engine's scene files do: puts each script on its object and fills the fields
    /// that the scene would have wired. A field left empty gets a child object named
    /// "&lt;Object&gt;.&lt;field&gt;" holding what the field needs.
    /// </summary>
    public sealed class SceneBuilder
    {
        // Panels that a scene starts with closed.
        static readonly HashSet<string> Hidden = new HashSet<string> { "DownloadScreen", "HideModal", "Model", "BetshowPanle", "pointsBadge" };

        readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        public const string PrefabRoot = "Prefabs";

        readonly GameObject prefabs = new GameObject(PrefabRoot);

        public SceneBuilder()
        {
            // Prefabs are assets, not scene objects: under an inactive root they get no frames.
            prefabs.SetActive(false);
        }

        public T Place<T>(string name = null) where T : MonoBehaviour
        {
            var script = new GameObject(name ?? typeof(T).Name).AddComponent<T>();
            scripts.Add(script);
            return script;
        }

        public void Fill()
        {
            foreach (MonoBehaviour script in scripts)
            {
                Fill(script, script.gameObject.name + ".");
            }
        }

        void Fill(MonoBehaviour owner, string prefix)
        {
            for (Type type = owner.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && field.GetValue(owner) == null)
                    {
                        field.SetValue(owner, Make(owner, field.FieldType, field.Name, prefix + field.Name));
                    }
                }
            }
        }

        object Make(MonoBehaviour owner, Type type, string field, string name)
        {
            if (type == typeof(string))
            {
                return "";
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type == typeof(Sprite) || type == typeof(AudioClip))
            {
                var asset = (UnityEngine.Object)Activator.CreateInstance(type);
                asset.name = field;
                return asset;
            }
            if (type == typeof(AnimationCurve))
            {
                return new AnimationCurve();
            }
            if (type == typeof(GameObject))
            {
                return Child(owner.transform, name, Hidden.Contains(field));
            }
            if (type == typeof(Transform))
            {
                return Child(owner.transform, name).transform;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return (object)scripts.FirstOrDefault(type.IsInstanceOfType) ?? Add(Child(owner.transform, name), type, field);
            }
            return null;
        }

        public static GameObject Child(Transform parent, string name, bool hidden = false)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent);
            child.SetActive(!hidden);
            return child;
        }

        /// <summary>Adds the component; a button gets a label that reads its field's name, so that it can be pressed.</summary>
        static Component Add(GameObject target, Type type, string label)
        {
            Component component = target.AddComponent(type);
            if (component is Button)
            {
                Child(target.transform, "label").AddComponent<TextMeshProUGUI>().text = label;
            }
            return component;
        }

        /// <summary>A row prefab: one label a name, in the order the scripts read them.</summary>
        public GameObject Rows(string name, params string[] labels)
        {
            GameObject row = Child(prefabs.transform, name);
            foreach (string label in labels)
            {
                Child(row.transform, label).AddComponent<TextMeshProUGUI>();
            }
            return row;
        }

        /// <summary>
        /// A cell or coin prefab: the script with a button and an image on the root, its labels and
        /// badge as children, the points label inside the badge.
        /// </summary>
        public GameObject Cell(string name, Type script)
        {
            GameObject root = Child(prefabs.transform, name);
            var owner = (MonoBehaviour)root.AddComponent(script);
            Button button = root.AddComponent<Button>();
            Image image = root.AddComponent<Image>();
            FieldInfo[] fields = script.GetFields();
            fields.First(f => f.FieldType == typeof(Button)).SetValue(owner, button);
            fields.First(f => f.FieldType == typeof(Image)).SetValue(owner, image);
            Fill(owner, "");
            var badge = (GameObject)script.GetField("pointsBadge")?.GetValue(owner);
            if (badge != null)
            {
                ((Component)script.GetField("pointsText").GetValue(owner)).transform.SetParent(badge.transform);
            }
            return root;
        }

        public GameObject Label(string name)
        {
            GameObject item = Child(prefabs.transform, name);
            item.AddComponent<TextMeshProUGUI>();
            return item;
        }
    }
}

// Stand-in for the Unity engine: loads scenes and prefabs from the plain layout text (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Layout
    {
        static Dictionary<string, Type> types;

        internal static void LoadScene(string path)
        {
            var roots = Parse(path);
            foreach (var root in roots)
            {
                EngineLoop.roots.Add(root);
                if (root.activeSelf) Lifecycle.ActivationChanged(root, true);
            }
        }

        internal static GameObject LoadPrefab(string name)
        {
            var file = "Assets/Resources/" + name + ".txt";
            return File.Exists(Path.Combine(AppContext.BaseDirectory, file)) ? Parse(file)[0] : null;
        }

        static List<GameObject> Parse(string file)
        {
            var roots = new List<GameObject>();
            var all = new List<GameObject>();
            var stack = new List<GameObject>();
            var assignments = new List<(Component component, string field, string value)>();
            foreach (var raw in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, file)))
            {
                var line = raw.TrimEnd();
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                int depth = (line.Length - line.TrimStart().Length) / 2;
                line = line.Trim();
                bool inactive = line.EndsWith(" -inactive");
                if (inactive) line = line.Substring(0, line.Length - " -inactive".Length);
                int colon = line.IndexOf(": ");
                var name = colon < 0 ? line.TrimEnd(':') : line.Substring(0, colon);
                var go = new GameObject(name, false);
                if (inactive) go.SetActiveSilently(false);
                if (colon >= 0)
                    foreach (var spec in SplitTop(line.Substring(colon + 2)))
                    {
                        int paren = spec.IndexOf('(');
                        var typeName = paren < 0 ? spec : spec.Substring(0, paren);
                        var component = go.AddInternal(FindType(typeName.Trim(), file));
                        // As Unity's serializer: a string field starts as "", never null.
                        foreach (var f in Cloner.SerializedFields(component.GetType()))
                            if (f.FieldType == typeof(string) && f.GetValue(component) == null) f.SetValue(component, "");
                        if (paren >= 0)
                            foreach (var assignment in spec.Substring(paren + 1, spec.Length - paren - 2).Split("; "))
                            {
                                int eq = assignment.IndexOf('=');
                                assignments.Add((component, assignment.Substring(0, eq).Trim(), assignment.Substring(eq + 1)));
                            }
                    }
                stack.RemoveRange(depth, stack.Count - depth);
                if (depth == 0) roots.Add(go);
                else go.transform.AttachSilently(stack[depth - 1].transform);
                stack.Add(go);
                all.Add(go);
            }
            foreach (var (component, field, value) in assignments) Assign(component, field, value, all, file);
            return roots;
        }

        static IEnumerable<string> SplitTop(string specs)
        {
            int depth = 0, start = 0;
            for (int i = 0; i < specs.Length; i++)
            {
                if (specs[i] == '(') depth++;
                else if (specs[i] == ')') depth--;
                else if (depth == 0 && specs[i] == ',' && i + 1 < specs.Length && specs[i + 1] == ' ')
                {
                    yield return specs.Substring(start, i - start);
                    start = i + 2;
                }
            }
            yield return specs.Substring(start);
        }

        static Type FindType(string name, string file)
        {
            if (types == null)
            {
                try { AppDomain.CurrentDomain.Load("Assembly-CSharp"); } catch (FileNotFoundException) { }
                types = new Dictionary<string, Type>();
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                    foreach (var t in assembly.GetTypes().Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract))
                        types[t.Name] = t;
            }
            return types.TryGetValue(name, out var type) ? type : throw new InvalidDataException(file + ": unknown component " + name);
        }

        static void Assign(Component component, string name, string value, List<GameObject> all, string file)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            FieldInfo field = null;
            for (var t = component.GetType(); field == null && t != null; t = t.BaseType) field = t.GetField(name, flags | BindingFlags.DeclaredOnly);
            var property = field == null ? component.GetType().GetProperty(name) : null;
            var type = field?.FieldType ?? property?.PropertyType ?? throw new InvalidDataException(file + ": no field " + name + " on " + component.GetType().Name);
            var converted = Convert(type, value, component.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).Concat(all).ToList(), file);
            if (field != null) field.SetValue(component, converted);
            else property.SetValue(component, converted);
        }

        // Names are looked up in the component's own subtree first, then in the whole file.
        static object Convert(Type type, string value, List<GameObject> all, string file)
        {
            if (type == typeof(string)) return value.Replace("\\n", "\n");
            if (type.IsEnum) return Enum.Parse(type, value);
            if (type.IsPrimitive) return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            if (type == typeof(List<TMPro.TMP_Dropdown.OptionData>)) return value.Split('|').Select(o => new TMPro.TMP_Dropdown.OptionData(o)).ToList();
            var named = all.FirstOrDefault(g => g.name == value);
            if (type == typeof(GameObject)) return named ?? Resources.Load<GameObject>(value) ?? throw new InvalidDataException(file + ": no object " + value);
            if (typeof(Component).IsAssignableFrom(type))
                return named?.GetComponent(type) ?? throw new InvalidDataException(file + ": no " + type.Name + " on " + value);
            var load = typeof(Resources).GetMethods().First(m => m.Name == "Load" && m.IsGenericMethod).MakeGenericMethod(type);
            return load.Invoke(null, new object[] { value });
        }
    }
}

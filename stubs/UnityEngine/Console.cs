// Stand-in for the screen and the editor: the console reads commands from standard input, one a line
// (wait, tree, spawn, menu, quit here; the input commands are registered by the UI stand-in, adfail by the
// SDK stand-in), and runs the player loop between them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    internal static class PlayerConsole
    {
        /// <summary>Commands by name; each gets the words after the name.</summary>
        internal static readonly Dictionary<string, Action<string[]>> Commands = new Dictionary<string, Action<string[]>>
        {
            ["wait"] = args => Scene.RunFor(double.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture)),
            ["tree"] = args => Tree(args.Length > 0 ? args[0] : null),
            ["spawn"] = args => Spawn(args[0], args.Length > 1 ? args[1] : null),
            ["menu"] = args => Menu(args[0], string.Join(" ", args, 1, args.Length - 1)),
        };

        /// <summary>Runs the player: a first frame, then the commands, until end of input or quit.</summary>
        internal static void Run(TextReader input)
        {
            Scene.Frame();
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                var words = line.Split(' ', 2);
                if (words[0] == "quit") break;
                var rest = words.Length > 1 ? words[1].Trim() : "";
                if (!Commands.TryGetValue(words[0], out var command))
                {
                    Console.WriteLine("unknown command: " + words[0]);
                    continue;
                }
                var args = words[0] == "type" ? rest.Split(' ', 2) : rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    command(args);
                }
                catch (Exception e)
                {
                    Console.WriteLine($"{words[0]}: {e.Message}");
                }
                Console.Out.Flush();
            }
        }

        /// <summary>
        /// The first active object, in hierarchy order, whose full path ends with the given path (whole names);
        /// a path ending in #N names the N-th such object.
        /// </summary>
        internal static GameObject Find(string path)
        {
            int hash = path.LastIndexOf('#'), skip = 0;
            var plain = path;
            if (hash > 0 && int.TryParse(path.Substring(hash + 1), out int nth) && nth >= 1)
            {
                skip = nth - 1;
                plain = path.Substring(0, hash);
            }
            var wanted = plain.Split('/');
            foreach (var root in Scene.Roots.ToArray())
            {
                var found = Find(root, new List<string>(), wanted, ref skip);
                if (found != null) return found;
            }
            throw new ArgumentException("no active object " + path);
        }

        private static GameObject Find(Transform t, List<string> names, string[] wanted, ref int skip)
        {
            if (!t.gameObject.activeInHierarchy) return null;
            names.Add(t.gameObject.name);
            try
            {
                if (names.Count >= wanted.Length)
                {
                    bool match = true;
                    for (int i = 0; i < wanted.Length && match; i++)
                        match = names[names.Count - wanted.Length + i] == wanted[i];
                    if (match && skip-- == 0) return t.gameObject;
                }
                foreach (var child in t.children.ToArray())
                {
                    var found = Find(child, names, wanted, ref skip);
                    if (found != null) return found;
                }
                return null;
            }
            finally
            {
                names.RemoveAt(names.Count - 1);
            }
        }

        private static void Tree(string path)
        {
            var sb = new StringBuilder();
            if (path == null)
                foreach (var root in Scene.Roots) Print(root, 0, sb);
            else Print(Find(path).transform, 0, sb);
            Console.Write(sb.ToString());
        }

        private static void Print(Transform t, int depth, StringBuilder sb)
        {
            if (!t.gameObject.activeInHierarchy) return;
            sb.Append(' ', depth * 2).Append(t.gameObject.name);
            foreach (var c in t.gameObject.components)
            {
                var label = c.ConsoleLabel;
                if (label != null) sb.Append(' ').Append(label);
            }
            sb.Append('\n');
            foreach (var child in t.children) Print(child, depth + 1, sb);
        }

        /// <summary>Instantiates a prefab, as dragging it into the scene in the editor does.</summary>
        private static void Spawn(string prefab, string parent)
        {
            var file = File.Exists(prefab) ? prefab : Path.Combine(Resources.Root, prefab + ".prefab");
            var template = Resources.LoadPrefab(file) ?? throw new ArgumentException("no prefab " + prefab);
            var clone = Object.Instantiate(template);
            clone.name = template.name;
            if (parent != null) clone.transform.SetParent(Find(parent).transform, false);
            Scene.Frame();
        }

        /// <summary>Calls a component's [ContextMenu(name)] method, as the inspector's menu does.</summary>
        private static void Menu(string path, string item)
        {
            foreach (var c in Find(path).components)
                foreach (var m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.GetCustomAttribute<ContextMenu>()?.itemName == item)
                    {
                        try
                        {
                            m.Invoke(c, null);
                        }
                        catch (TargetInvocationException e)
                        {
                            Debug.LogException(e.InnerException);
                        }
                        Scene.Frame();
                        return;
                    }
            throw new ArgumentException("no menu item " + item);
        }
    }
}

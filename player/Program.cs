using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

// The start: what the Unity player does for this game. It loads scene 0, runs frames, and reads the user's input
// from standard input, one line a command: call, key, wait, print, quit (see README).
public static class Program
{
    public static int Main(string[] args)
    {
        Scenes.Boot();
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            try { if (!Run(line.Trim())) break; }
            catch (Exception e) { Console.WriteLine("! " + (e.InnerException ?? e).Message); }
        }
        return 0;
    }

    /// <summary>Runs one typed command; false for quit.</summary>
    public static bool Run(string line)
    {
        if (line.Length == 0 || line.StartsWith("#")) return true;
        var parts = line.Split(' ', 2);
        var rest = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "quit": return false;
            case "wait": Engine.RunSeconds(float.Parse(rest, CultureInfo.InvariantCulture)); break;
            case "key": Engine.PressKey(rest); Engine.RunFrames(2); break;
            case "call": Call(rest); Engine.Frame(); break;
            case "print": Console.WriteLine(Format(Print(rest))); break;
            default: Console.WriteLine("! unknown command: " + parts[0]); break;
        }
        return true;
    }

    /// <summary>call Type.Method [args]: the public method of the live component of that type (or a static one) taking that many arguments.</summary>
    public static object Call(string text)
    {
        var words = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var dot = words[0].LastIndexOf('.');
        var type = FindType(words[0].Substring(0, dot));
        var name = words[0].Substring(dot + 1);
        var args = words.Skip(1).ToArray();
        var method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length)
            ?? throw new MissingMethodException(type.Name, name + " with " + args.Length + " argument(s)");
        var target = method.IsStatic ? null : Live(type);
        var values = method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
        return method.Invoke(target, values);
    }

    /// <summary>print Type.member[.member…]: a value of the live component of that type, or a static one.</summary>
    public static object Print(string path)
    {
        var names = path.Split('.');
        int i = names.Length - 1;
        Type type = null;
        for (; i > 0; i--) if ((type = FindType(string.Join(".", names.Take(i)))) != null) break;
        if (type == null) throw new ArgumentException("no type in " + path);
        object value = null;
        var first = type.GetMember(names[i], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).FirstOrDefault();
        bool isStatic = first is FieldInfo f ? f.IsStatic : first is PropertyInfo p && p.GetMethod.IsStatic;
        if (!isStatic) value = Live(type);
        for (; i < names.Length; i++) value = Member(value, value?.GetType() ?? type, names[i]);
        return value;
    }

    static object Member(object target, Type type, string name)
    {
        const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.FlattenHierarchy;
        for (var t = type; t != null; t = t.BaseType)
        {
            var field = t.GetField(name, all);
            if (field != null) return field.GetValue(target);
            var prop = t.GetProperty(name, all);
            if (prop != null && prop.GetIndexParameters().Length == 0) return prop.GetValue(target);
        }
        throw new MissingMemberException(type.Name, name);
    }

    static object Live(Type type) => UnityEngine.Object.FindObjectOfType(type, true)
        ?? throw new InvalidOperationException("no live " + type.Name);

    public static Type FindType(string name) => AppDomain.CurrentDomain.GetAssemblies()
        .Where(a => a.GetName().Name is "Assembly-CSharp" or "UnityStandIns")
        .Select(a => a.GetType(name) ?? a.GetTypes().FirstOrDefault(t => t.FullName?.Replace('+', '.') == name || t.Name == name && t.IsPublic))
        .FirstOrDefault(t => t != null);

    static object Convert(string text, Type type)
    {
        if (type == typeof(string)) return text;
        if (type.IsEnum) return Enum.Parse(type, text);
        if (type == typeof(bool)) return bool.Parse(text);
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    static string Format(object value) => value switch
    {
        null => "null",
        string s => s,
        System.Collections.ICollection c => c.GetType().Name + " (" + c.Count + "): " + string.Join(", ", c.Cast<object>().Select(Format)),
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => value.ToString()
    };
}

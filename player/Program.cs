using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

// The start: what the Unity player does for this game. It loads scene 0, runs frames, and reads the user's input
// from standard input, one line a command: call, key, hold, mouse, type, wait, print, set, quit (see README).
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
            case "key": foreach (var name in rest.Split(' ', StringSplitOptions.RemoveEmptyEntries)) Engine.PressKey(name); Engine.RunFrames(2); break;
            case "hold": Hold(rest.Split(' ', StringSplitOptions.RemoveEmptyEntries)); break;
            case "mouse": Mouse(rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Number).ToArray()); break;
            case "type": if (!Engine.TypeText(rest)) Console.WriteLine("! no input field has the focus"); Engine.Frame(); break;
            case "call": Call(rest); Engine.Frame(); break;
            case "print": Console.WriteLine(Format(Print(rest))); break;
            case "set": Set(rest); Engine.Frame(); break;
            default: Console.WriteLine("! unknown command: " + parts[0]); break;
        }
        return true;
    }

    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>hold Name S [X Y]: a key or mouse button held for S seconds while frames run; with X Y the pointer glides there meanwhile (a drag).</summary>
    static void Hold(string[] words)
    {
        float seconds = Number(words[1]);
        Engine.HoldKey(words[0], seconds);
        if (words.Length > 3) Engine.MovePointer(Number(words[2]), Number(words[3]), seconds);
        Engine.RunFrames(Engine.Frames(seconds) + 1);
    }

    /// <summary>mouse X Y [S]: the pointer to screen pixel X,Y (origin bottom-left), gliding over S seconds if given.</summary>
    static void Mouse(float[] xys)
    {
        float seconds = xys.Length > 2 ? xys[2] : 0;
        Engine.MovePointer(xys[0], xys[1], seconds);
        Engine.RunFrames(Math.Max(Engine.Frames(seconds), 2));
    }

    /// <summary>call Type[Pick][.member…].Method [args]: the public method of the live component of that type (or a static one) whose arguments parse
    /// (a number goes to a number before an enum, a word to an enum before a string).</summary>
    public static object Call(string text)
    {
        var (head, argText) = Head(text);
        var (type, pick, names) = Parse(head);
        var name = names[^1];
        var args = argText.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        object owner = names.Length > 1 ? Print(head.Substring(0, head.Length - name.Length - 1)) : null; // e.g. Button[Name].onClick.Invoke
        if (owner != null) type = owner.GetType();
        foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .Where(m => m.Name == name && m.GetParameters().Length == args.Length).OrderBy(m => m.GetParameters().Sum(p => p.ParameterType == typeof(string) ? 2 : p.ParameterType.IsEnum ? 1 : 0)))
        {
            object[] values;
            try { values = method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray(); }
            catch (Exception e) when (e is FormatException or InvalidCastException or ArgumentException or OverflowException) { continue; }
            return method.Invoke(method.IsStatic ? null : owner ?? Live(type, pick), values);
        }
        throw new MissingMethodException(type.Name, name + " with " + args.Length + " argument(s) that parse");
    }

    /// <summary>print Type[Pick].member[.member…]: a value of the live component of that type, or a static one.</summary>
    public static object Print(string path)
    {
        var (type, pick, names) = Parse(path);
        object value = Root(type, pick, names[0]);
        foreach (var name in names) value = Member(value, value?.GetType() ?? type, name);
        return value;
    }

    /// <summary>set Type[Pick].member[.member…] value: what Unity's inspector sets.</summary>
    public static void Set(string text)
    {
        var (path, valueText) = Head(text);
        var (type, pick, names) = Parse(path);
        object target = Root(type, pick, names[0]);
        var chain = new System.Collections.Generic.List<object> { target };
        foreach (var name in names.Take(names.Length - 1)) chain.Add(target = Member(target, target?.GetType() ?? type, name));
        const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        for (var t = target?.GetType() ?? type; t != null; t = t.BaseType)
        {
            if (t.GetField(names[^1], all) is FieldInfo field) { field.SetValue(target, Convert(valueText, field.FieldType)); StoreBack(chain, names, type); return; }
            if (t.GetProperty(names[^1], all) is PropertyInfo prop && prop.CanWrite) { prop.SetValue(target, Convert(valueText, prop.PropertyType)); StoreBack(chain, names, type); return; }
        }
        throw new MissingMemberException(type.Name, names[^1]);
    }

    // A struct read along the path is a copy: each one is stored back into the member it came from, up to the first reference.
    static void StoreBack(System.Collections.Generic.List<object> chain, string[] names, Type type)
    {
        const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        for (int i = chain.Count - 2; i >= 0 && chain[i + 1] is ValueType; i--)
            for (var t = chain[i]?.GetType() ?? type; t != null; t = t.BaseType)
            {
                if (t.GetField(names[i], all) is FieldInfo field) { field.SetValue(chain[i], chain[i + 1]); break; }
                if (t.GetProperty(names[i], all) is PropertyInfo prop && prop.CanWrite) { prop.SetValue(chain[i], chain[i + 1]); break; }
            }
    }

    // The first word of a line, where a [Pick] may hold spaces, and the rest.
    static (string head, string rest) Head(string text)
    {
        int space = text.IndexOf(' ', Math.Max(0, text.IndexOf(']')));
        return space < 0 ? (text, "") : (text.Substring(0, space), text.Substring(space + 1).Trim());
    }

    // "Type.member.member" or "Type[Pick].member…": the type, the pick, and the member names.
    static (Type type, string pick, string[] names) Parse(string path)
    {
        int open = path.IndexOf('[');
        if (open >= 0)
        {
            int close = path.IndexOf(']', open);
            return (FindType(path.Substring(0, open)) ?? throw new ArgumentException("no type " + path.Substring(0, open)), path.Substring(open + 1, close - open - 1), path.Substring(close + 2).Split('.'));
        }
        var names = path.Split('.');
        for (int i = names.Length - 1; i > 0; i--)
            if (FindType(string.Join(".", names.Take(i))) is Type type) return (type, null, names.Skip(i).ToArray());
        throw new ArgumentException("no type in " + path);
    }

    // The live component a member is read from, or null where the member is static.
    static object Root(Type type, string pick, string member)
    {
        var first = type.GetMember(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.FlattenHierarchy).FirstOrDefault();
        bool isStatic = first is FieldInfo f ? f.IsStatic : first is PropertyInfo p ? p.GetMethod.IsStatic : first is MethodInfo m && m.IsStatic;
        return isStatic ? null : Live(type, pick);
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

    // The live component of that type; with a pick, the one whose GameObject has that name (or that name and "(Clone)"), an active
    // one before an inactive one, as a user sees only those; or the pick-th.
    static object Live(Type type, string pick = null)
    {
        var all = UnityEngine.Object.FindObjectsOfType(type, true);
        var seen = all.OrderBy(o => o is not UnityEngine.Component c || c.gameObject.activeInHierarchy ? 0 : 1);
        var found = pick == null ? all.FirstOrDefault()
            : int.TryParse(pick, out int i) ? all.ElementAtOrDefault(i)
            : seen.FirstOrDefault(o => o.name == pick) ?? seen.FirstOrDefault(o => o.name == pick + "(Clone)");
        return found ?? throw new InvalidOperationException("no live " + type.Name + (pick == null ? "" : "[" + pick + "]"));
    }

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

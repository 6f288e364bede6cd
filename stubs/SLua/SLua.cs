// Stand-in for SLua: LuaSvr, LuaState, LuaTable, LuaFunction, CustomLuaClass, running the Lua through the MoonSharp interpreter and converting values both ways.
using System;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Text;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;
using MoonSharp.Interpreter.Loaders;
using MoonSharp.Interpreter.Platforms;
using UnityEngine;

namespace SLua
{
    /// <summary>
    /// Runs Lua with the MoonSharp interpreter instead of SLua's native Lua library, so Lua
    /// behaviour follows MoonSharp, and no C# classes are bound for Lua; any C# object passed in
    /// becomes MoonSharp userdata.
    /// </summary>
    public enum LuaSvrFlag { LSF_BASIC = 0, LSF_DEBUG = 1, LSF_EXTLIB = 2, LSF_3RDDLL = 4 }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface)]
    public class CustomLuaClassAttribute : Attribute { }

    public class LuaSvr
    {
        public LuaState luaState = new LuaState();
        /// <summary>
        /// Calls tick once with 100 and then complete, synchronously and without binding anything,
        /// where SLua reports progress while it registers its bindings.
        /// </summary>
        public void init(Action<int> tick, Action complete, LuaSvrFlag flag = LuaSvrFlag.LSF_BASIC) { tick?.Invoke(100); complete?.Invoke(); }
    }

    public class LuaState : IDisposable
    {
        public delegate byte[] LoaderDelegate(string fn, ref string absoluteFn);
        public delegate void OutputDelegate(string msg);
        public static LuaState main;
        public LoaderDelegate loaderDelegate;
        public OutputDelegate logDelegate;
        internal Script script;

        static LuaState()
        {
            // MoonSharp takes the stand-in's UnityEngine types for a Unity player (limited platform, Unity's asset loader); this is plain .NET.
            const BindingFlags F = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            typeof(PlatformAutoDetector).GetField("m_AutoDetectionsDone", F)?.SetValue(null, true);
            typeof(PlatformAutoDetector).GetProperty("IsRunningOnClr4", F)?.SetValue(null, true);
            UserData.RegistrationPolicy = InteropRegistrationPolicy.Automatic; // any C# object handed to Lua is userdata
        }
        public LuaState()
        {
            if (main == null) main = this;
            script = new Script(CoreModules.Preset_Complete);
            script.Options.DebugPrint = s => { Debug.Log(s); logDelegate?.Invoke(s); };
            script.Options.ScriptLoader = new Loader(this);
            script.DoString("table.getn = table.getn or function(t) return #t end; unpack = unpack or table.unpack");
        }

        // A script's text: from loaderDelegate if set (SLua's hook), else the file at that path, else Resources.
        internal string Load(string fn)
        {
            string absolute = fn;
            var bytes = loaderDelegate != null ? loaderDelegate(fn, ref absolute) : File.Exists(fn) ? File.ReadAllBytes(fn) : Resources.Load<TextAsset>(fn)?.bytes;
            return bytes == null ? null : Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
        }
        sealed class Loader : ScriptLoaderBase
        {
            readonly LuaState state;
            public Loader(LuaState state) { this.state = state; ModulePaths = new[] { "?", "?.lua" }; }
            public override object LoadFile(string file, Table globalContext) => state.Load(file);
            public override bool ScriptFileExists(string name) => state.Load(name) != null;
        }

        internal object Run(Func<DynValue> f)
        {
            try { return ToClr(f()); }
            catch (InterpreterException e) { Debug.LogError(e.DecoratedMessage ?? e.Message); return null; }
        }
        public object doString(string str, string chunkname = "asset") => Run(() => script.DoString(str, null, chunkname));
        public object doFile(string fn)
        {
            var code = Load(fn);
            if (code == null) { Debug.LogError($"Can't find {fn}"); return null; }
            return Run(() => script.DoString(code, null, fn));
        }
        /// <summary>
        /// Does nothing here, whereas SLua registers the Unity classes with the Lua state.
        /// </summary>
        public void bindUnity() { }
        public LuaFunction getFunction(string key) => this[key] as LuaFunction;

        // A global, or a dotted path through tables ("a.b.c").
        public object this[string path]
        {
            get { var v = DynValue.NewTable(script.Globals); foreach (var k in path.Split('.')) v = v.Type == DataType.Table ? v.Table.Get(k) : DynValue.Nil; return ToClr(v); }
            set
            {
                var keys = path.Split('.'); var t = script.Globals;
                foreach (var k in keys.Take(keys.Length - 1)) { var n = t.Get(k); if (n.Type != DataType.Table) { n = DynValue.NewTable(script); t.Set(k, n); } t = n.Table; }
                t.Set(keys[keys.Length - 1], ToLua(value));
            }
        }

        internal object ToClr(DynValue v) => v.Type switch
        {
            DataType.Nil or DataType.Void => null,
            DataType.Boolean => v.Boolean,
            DataType.Number => v.Number,
            DataType.String => v.String,
            DataType.Table => new LuaTable(this, v.Table),
            DataType.Function or DataType.ClrFunction => new LuaFunction(this, v),
            DataType.UserData => v.UserData.Object,
            DataType.Tuple => v.Tuple.Length == 0 ? null : ToClr(v.Tuple[0]),
            _ => v.ToObject(),
        };
        internal DynValue ToLua(object o) => o switch { LuaTable t => DynValue.NewTable(t.table), LuaFunction f => f.fn, _ => DynValue.FromObject(script, o) };

        public void Dispose() { if (main == this) main = null; script = null; }
    }

    public class LuaTable
    {
        readonly LuaState state;
        internal readonly Table table;
        internal LuaTable(LuaState state, Table table) { this.state = state; this.table = table; }
        public object this[int index] { get => state.ToClr(table.Get(index)); set => table.Set(index, state.ToLua(value)); }
        public bool IsEmpty => table.Length == 0 && !table.Pairs.Any();
        public int length() => table.Length;
    }

    public class LuaFunction
    {
        readonly LuaState state;
        internal readonly DynValue fn;
        internal LuaFunction(LuaState state, DynValue fn) { this.state = state; this.fn = fn; }
        public object call(params object[] args) => state.Run(() => state.script.Call(fn, (args ?? new object[0]).Select(state.ToLua).ToArray()));
    }
}

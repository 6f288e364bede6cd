using System;
using System.IO;
using UnityEngine;
using SLua;

/// <summary>
/// Holds the single shared Lua state. Only the first instance sets lua and initialises; later
/// instances leave the static untouched. RunHookScriptFunction and LoadActivatedModScripts need
/// that first instance to have woken.
/// </summary>
public class LuaController : MonoBehaviour
{
    public static LuaController lua;
    LuaSvr luaServer;
    public LuaState state;
    string lastLogEntry;

    void Awake()
    {
        lastLogEntry = "";

        //Singleton construction
        if (lua == null)
        {
            lua = this;
            InitialiseLua();
        }
    }

    public string GetLastLogEntry()
    {
        return lastLogEntry;
    }

    void InitialiseLua()
    {
        luaServer = new LuaSvr();
        state = new LuaState();
        luaServer.init(null, () =>
        {
            // Both loaders are added to this state, core first. Only the core loader is added to
            // LuaState.main.
            LuaState.main.loaderDelegate += CoreScriptLoader;
            state.loaderDelegate += CoreScriptLoader;
            state.loaderDelegate += AbsoluteScriptLoader;
            state.logDelegate += ReceiveLogEntry;
            state.bindUnity();
            Debug.Log("Lua Start");
        }, LuaSvrFlag.LSF_EXTLIB);

        // Defines a global createClass helper. A class looks up missing keys in each parent in
        // order, and its new() makes the class the metatable of the instance.
        state.doString(@"-- look up `key' in list of `parents'
            local function search (key, parents)
                for i=1, table.getn(parents) do
                    local v = parents[i][key]     -- try `i'-th parent
                    if v then return v end
                end
            end

            function createClass (...)
                local newClass = {}
                local parents = {...}

                -- class will search for each method in the list of its
                -- parents (`arg' is the list of parents)
                setmetatable(newClass, {__index = function (table, key)
                    return search(key, parents)
                end})
                -- prepare this new class to be the metatable of its instances
                newClass.__index = newClass
                -- define a new constructor for this new class
                function newClass:new (o)
                    o = o or {}
                    setmetatable(o, newClass)
                    return o
                end

                return newClass
            end");

        //Run first event to make sure that the lua enviroment is being loaded.
        RunHookScriptFunction("LuaStarted");

        RunHookScriptFunction("LuaInitialisationComplete");

        Debug.Log("Lua Initialisation Finished");
    }

    /// <summary>
    /// Loads the bytes of a .lua script from the given path if the file exists.
    /// </summary>
    byte[] CoreScriptLoader(string fn, ref string absoluteFn)
    {
        //Construct our core path
        string path = (fn);
        // Tries the name as a file path first, then a Resources TextAsset of the same name.
        // Returns null when neither exists.
        byte[] result = null;
        
        //Check if it exists 
        if (File.Exists(path)) 
        {
            result = File.ReadAllBytes(path);
        }    
        else
        {
            TextAsset asset = Resources.Load<TextAsset>(fn);
            if (asset != null)
            {
                result = asset.bytes;
            }
        }

        //Return the bytes.
        return result;
    }

    /// <summary>
    /// A script loader for loading files from a global path. Needed for Lua Mods, but mods have to ensure functions With the same name exist to not break mods or base scripts.
    /// </summary>
    byte[] AbsoluteScriptLoader(string fn, ref string absoluteFn)
    {
        //Create the bytes container and check if the file exists. If it does read the bytes. Else whatever was here will be returned and Lua will throw an error that fn is `nil`.
        byte[] result = null;
        
        // No Resources fallback here, so a missing file returns null.
        if (File.Exists(fn))
        {
            result = File.ReadAllBytes(fn);
        }
        
        //Return the bytes.
        return result;
    }

    void ReceiveLogEntry(string s)
    {
        // Only the most recent entry is kept.
        lastLogEntry = s;
    }

    /// <summary>
    /// Attempts to run a function with the name given in the hookFunctionName variable on LuaController's Lua State.
    /// </summary>
    /// <param name="hookFunctionName"></param>
    public static void RunHookScriptFunction(string hookFunctionName)
    {
        //Get the hook function
        var ScriptFunction = lua.state.getFunction(hookFunctionName);

        //If it does not exist ignore this call
        if (ScriptFunction != null)
        {
            //If it does call it.
            Debug.Log(hookFunctionName + ": Hook Function Calling.");
            ScriptFunction.call();
        }
    }

    public static void LoadActivatedModScripts()
    {
        var modFilePaths = SceneReferenceController.SR.modLoader.GetActivatedLuaModFileNames();

        if (modFilePaths.Count == 0)
        {
            Debug.Log("LuaController found 0 activated mods with Lua scripts to load");
            return;
        }

        Debug.Log(string.Format("LuaController found {0} scripts from activated mods to load", modFilePaths.Count));

        // Files run in the returned order, so a later mod can redefine globals set by an earlier
        // one.
        for (int i = 0; i < modFilePaths.Count; i++)
        {
            Debug.Log(string.Format("Loading file {0}", modFilePaths[i]));

            lua.state.doFile(modFilePaths[i]);
        }
    }
}

/*
 * Provides two static services for the Unity scene. ComponentHeap puts components on one hidden
 * GameObject that it creates on first use and keeps across scene loads, and tracks at most one
 * shared component per type through a generic static holder. Console keeps a static table of
 * command handlers keyed by trimmed, lower-cased names; executing a command echoes it to the
 * output callback and then runs its handler. ExtractWord splits input into a first word and the
 * rest, and the built-in '?' command prints every registered name.
 */
using UnityEngine;

using System.Text;
using System.Collections.Generic;

public static class ComponentHeap
{
    // Scene object to keep components on it
    //---------------------------------------------------------------------------
    private static GameObject SceneObject;

    /// <summary>
    /// Adds a new component on every call, even when one of type T is already present; these are
    /// not tracked as shared.
    /// </summary>
    public static T Create<T>() where T : Component
    {
        if (SceneObject == null) CreateSceneObject();
        T result = SceneObject.AddComponent<T>();
        if (result == null) Log.e("Failed to create component \"{0}\"", typeof(T).Name);
        return result;
    }

    // Shared components
    //---------------------------------------------------------------------------
    private static class SharedComponent<T>
        where T : Component
    {
        /// <summary>
        /// Each closed generic type has its own static field, so every T gets a separate shared
        /// slot.
        /// </summary>
        public static T Instance;

        /// <summary>
        /// A second Create for the same T logs an error and returns the existing instance instead
        /// of adding another.
        /// </summary>
        public static T Create()
        {
            if (SharedComponent<T>.Instance != null)
                Log.e("Failed to create shared component \"{0}\" - Shared component already exists", typeof(T).Name);
            else
            {
                if (SceneObject == null) CreateSceneObject();
                SharedComponent<T>.Instance = SceneObject.AddComponent<T>();
            }
            return SharedComponent<T>.Instance;
        }

        public static void Destroy()
        {
            if (SharedComponent<T>.Instance == null)
                Log.e("Failed to destroy shared component \"{0}\" - Shared component does not exist", typeof(T).Name);
            else
            {
                // Unity destroys the component later in the frame, but Instance is cleared at once
                // so GetShared reports it missing immediately.
                Object.Destroy(SharedComponent<T>.Instance);
                SharedComponent<T>.Instance = null;
            }
        }
    }

    public static T CreateShared<T>()
        where T : Component
    {
        return SharedComponent<T>.Create();
    }

    public static void DestroyShared<T>()
        where T : Component
    {
        SharedComponent<T>.Destroy();
    }

    public static T GetShared<T>()
        where T : Component
    {
        T result = null;
        if (!GetShared(out result)) Log.e("Failed to get shared component \"{0}\" - Shared component does not exist", typeof(T).Name);
        return result;
    }

    public static bool GetShared<T>(out T Component)
        where T : Component
    {
        Component = null;
        Component = SharedComponent<T>.Instance;
        return (Component != null);
    }

    //---------------------------------------------------------------------------
    private static void CreateSceneObject()
    {
        SceneObject = new GameObject(typeof(ComponentHeap).Name);
        SceneObject.hideFlags = HideFlags.NotEditable;
        // DontDestroyOnLoad keeps the object, and with it every component added to it, alive
        // across scene loads.
        Object.DontDestroyOnLoad(SceneObject);
    }
}

public abstract class Console : MonoBehaviour
{
    protected Console() { }

    // Console command hanlder
    //---------------------------------------------------------------------------
    public delegate void CommandHanlder(string Arguments, System.Action<string> Out);

    // Console command storage and system command handlers
    //---------------------------------------------------------------------------
    private static readonly Dictionary<string, CommandHanlder> CommandSet = new Dictionary<string, CommandHanlder>();

    /// <summary>
    /// Runs before any static member of Console is first used, so '?' is registered ahead of any
    /// other command.
    /// </summary>
    static Console()
    {
        RegisterCommand("?", InternalCommands.Help);
    }

    /// <summary>
    /// Names are normalized first, so ' Help ' and 'help' are the same command; a duplicate is
    /// logged and the first handler stays.
    /// </summary>
    public static void RegisterCommand(string Command, CommandHanlder Handler)
    {
        if (!FormatCommand(ref Command)) Log.e("Invalid command \"{0}\"", Command);
        else if (CommandSet.ContainsKey(Command)) Log.e("Command handler \"{0}\" already registered", Command);
        else CommandSet.Add(Command, Handler);
    }

    public static void UnregisterCommand(string Command)
    {
        if (!FormatCommand(ref Command)) Log.e("Invalid command \"{0}\"", Command);
        else if (!CommandSet.ContainsKey(Command)) Log.e("Command handler \"{0}\" not found", Command);
        else CommandSet.Remove(Command);
    }

    /// <summary>
    /// Only the command name is normalized; Arguments reach the handler as given. Returns false,
    /// without calling Out, for an empty or unknown name.
    /// </summary>
    public static bool ExecuteCommand(string Command, string Arguments, System.Action<string> Out)
    {
        bool eval = false;

        if (!FormatCommand(ref Command)) Log.e("Invalid command \"{0}\"", Command);
        else
        {
            CommandHanlder handler;
            if (!CommandSet.TryGetValue(Command, out handler)) Log.e("Command handler not found");
            else
            {
                Out(Command + " " + Arguments);
                handler(Arguments, Out);
                eval = true;
            }
        }

        return eval;
    }

    // Common parsing utils
    //---------------------------------------------------------------------------
    public static bool ExtractWord(string Input, out string First, out string Rest)
    {
        // Splits on whitespace and control characters: '  go  north east ' gives First 'go' and
        // Rest 'north east ', with trailing spaces kept. Returns false for null or blank input.
        First = string.Empty;
        Rest = string.Empty;

        if (Input != null)
        {
            int length = Input.Length;
            int first = -1;
            int end = -1;
            int rstart = -1;

            for (int ipos = 0; ipos < length; ipos++)
            {
                char symbol = Input[ipos];
                bool eval = !char.IsControl(symbol) && !char.IsWhiteSpace(symbol);

                // first marks the start of the first word, end the first separator after it, and
                // rstart the next non-separator; once all three are set the loop just runs to the
                // end.
                if (first < 0) { if (eval) first = ipos; }
                else if (end < 0) { if (!eval) end = ipos; }
                else if (rstart < 0) { if (eval) rstart = ipos; }
            }

            if (first > -1)
            {
                if (end < 0) end = length;
                First = Input.Substring(first, end - first);
                if (rstart > -1) Rest = Input.Substring(rstart, length - rstart);
            }
        }

        return !string.IsNullOrEmpty(First);
    }

    // Format input console commands
    //---------------------------------------------------------------------------
    protected static bool FormatCommand(ref string Command)
    {
        // A null Command stays null and a blank one becomes empty, and both return false.
        if (Command != null) Command = Command.Trim().ToLowerInvariant();
        return !string.IsNullOrEmpty(Command);
    }

    // Internal console command handlers
    //---------------------------------------------------------------------------
    private static class InternalCommands
    {
        public static void Help(string Arguments, System.Action<string> Out)
        {
            string result;

            // The list and StringBuilder come from pools and are cleared before use, since a
            // reused one may hold old content; both go back to their pools before Out is called.
            List<string> list = ListPool<string>.Instance.Allocate();
            list.Clear();

            foreach (var item in Console.CommandSet) list.Add(item.Key);
            list.Sort();

            StringBuilder sb = UnsafeObjectsPool<StringBuilder>.Instance.Allocate();
            sb.Length = 0;

            foreach (string item in list)
            {
                sb.Append(item);
                sb.Append("\n");
            }
            // Drops the final newline; this needs at least one registered name, which holds while
            // '?' remains registered.
            sb.Length--;
            result = sb.ToString();
            UnsafeObjectsPool<StringBuilder>.Instance.Free(ref sb);

            ListPool<string>.Instance.Free(ref list);

            Out(result);
        }
    }
}

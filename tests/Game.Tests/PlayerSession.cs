using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the Player in-process, in a load context of its own, so that each session starts the game's statics
// afresh as a new start of the program does. The data folder may be shared by sessions to play a later start.
public sealed class PlayerSession : IDisposable
{
    sealed class Context : AssemblyLoadContext
    {
        /// <summary>
        /// Collectible, so Dispose can unload the session's copy of the game.
        /// </summary>
        public Context() : base(isCollectible: true) { }
        protected override Assembly Load(AssemblyName name)
        {
            var path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            // Game assemblies in the output folder load afresh into this context. Framework names,
            // and names with no file there, return null and come from the default context, so
            // types such as string stay shared.
            return name.Name != "System.Private.CoreLib" && File.Exists(path) && !name.Name.StartsWith("System.") && !name.Name.StartsWith("Microsoft.")
                ? LoadFromAssemblyPath(path) : null;
        }
    }

    readonly Context context = new Context();
    readonly StringWriter output = new StringWriter();
    readonly object player;
    readonly MethodInfo command;
    public readonly string DataDir;

    public PlayerSession(string scene = "map", string dataDir = null, Action<PlayerSession> beforeStart = null)
    {
        // With no folder given, each session gets a new empty temp folder: a first start.
        DataDir = dataDir ?? Directory.CreateTempSubdirectory("player").FullName;
        var assembly = context.LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
        var type = assembly.GetType("Player");
        // Runs before Player is made, so whatever it sets is in place when the game starts.
        beforeStart?.Invoke(this);
        player = Activator.CreateInstance(type, new object[] { new[] { "--scene", scene, "--data", DataDir }, output });
        command = type.GetMethod("Command");
    }

    // Runs commands (one a line) and returns what they printed.
    public string Run(string commands)
    {
        // Only what these commands print is returned, not the output of earlier runs.
        int start = output.GetStringBuilder().Length;
        // Trimming drops the spaces and carriage returns around each command.
        foreach (var line in commands.Split('\n')) command.Invoke(player, new object[] { line.Trim() });
        return output.ToString().Substring(start);
    }

    public string Show() => Run("show");

    // Sets saved values (ints, floats or strings) in a data folder's PlayerPrefs file, as a later start reads them.
    public static void SetPrefs(string dataDir, params (string key, object value)[] values)
    {
        var file = Path.Combine(dataDir, "PlayerPrefs.json");
        // An existing file keeps its other values. A missing file starts as an empty object.
        var prefs = File.Exists(file) ? (System.Text.Json.Nodes.JsonObject)System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(file)) : new System.Text.Json.Nodes.JsonObject();
        foreach (var (key, value) in values) prefs[key] = System.Text.Json.Nodes.JsonValue.Create(value);
        File.WriteAllText(file, prefs.ToJsonString());
    }

    // A static field or property of a type inside the session: the test's own hook into a stand-in.
    public void SetStatic(string typeName, string member, object value)
    {
        var type = FindType(typeName);
        var field = type.GetField(member, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        // A field is tried first, then a property. A name that is neither throws.
        if (field != null) field.SetValue(null, value);
        else type.GetProperty(member, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
    }

    public object GetStatic(string typeName, string member)
    {
        var type = FindType(typeName);
        var field = type.GetField(member, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        return field != null ? field.GetValue(null) : type.GetProperty(member, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
    }

    public object CallStatic(string typeName, string method, params object[] args) =>
        FindType(typeName).GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, args);

    Type FindType(string name)
    {
        // Only the session's context is searched, so the type is the session's copy and not the
        // test's.
        foreach (var a in context.Assemblies)
        {
            var t = a.GetType(name);
            if (t != null) return t;
        }
        throw new ArgumentException("no type " + name);
    }

    public void Dispose()
    {
        // The game is stopped first. Unloading comes last, once nothing of the session runs.
        command.Invoke(player, new object[] { "quit" });
        player.GetType().GetMethod("Quit").Invoke(player, null);
        context.Unload();
    }
}

// Scene building for the Player: objects with the game's components, and the references a scene sets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Creates GameObjects with their components for scene building, then fills the serialized
/// references the build left empty. Obj is the base of every other builder: it chooses between a
/// RectTransform and a plain Transform, sets the parent and adds the components. Prefab registers
/// its object in a static list, so WireAll can reach prefabs as well as scene objects. WireAll runs
/// once the scene is built and scans in passes, wiring each game component once. Wiring can create
/// objects whose components also need wiring, and another pass picks those up. When no unwired
/// component is left, WireAll empties the prefab list.
/// </summary>
static class Build
{
    /// <summary>
    /// Prefabs built since the last WireAll; All walks their whole hierarchies, inactive children
    /// included.
    /// </summary>
    static readonly List<GameObject> prefabs = new List<GameObject>();

    public static GameObject Obj(string name, Transform parent = null, params Type[] components)
    {
        // With a RectTransform parent, or any Graphic, Canvas or Selectable component, the object
        // becomes UI: Obj("x", null, typeof(Image)) gets a RectTransform, Obj("x", null,
        // typeof(SpriteRenderer)) does not.
        bool ui = parent is RectTransform || components.Any(t => t.IsSubclassOf(typeof(Graphic)) || t == typeof(Canvas) || t.IsSubclassOf(typeof(Selectable)));
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // With false, the object keeps its local values as created rather than being moved to keep
        // its world position.
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (var t in components) go.AddComponent(t);
        return go;
    }

    public static T Add<T>(string name, Transform parent) where T : Component => Obj(name, parent, typeof(T)).GetComponent<T>();

    public static GameObject Button(string name, Transform parent, Component target, string method)
    {
        var go = Obj(name, parent, typeof(Image), typeof(Button));
        // A null target leaves the button without a listener, for callers that add their own.
        if (target != null) go.GetComponent<Button>().onClick.AddPersistentListener(target, method);
        return go;
    }

    // A prefab: built like a scene object, kept out of the scene, wired with the scene.
    public static GameObject Prefab(string name, params Type[] components)
    {
        var go = Obj(name, null, components);
        Host.MakePrefab(go);
        prefabs.Add(go);
        return go;
    }

    public static Sprite Blank(string name, int width = 64, int height = 64)
    {
        // Sprite is centred at 100 pixels per unit, so the default 64 by 64 sprite is 0.64 units
        // wide.
        var sprite = Sprite.Create(new Texture2D(width, height) { name = name }, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), 100);
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// GetField returns null for a field name the type doesn't declare at any level, and then
    /// SetValue throws.
    /// </summary>
    public static void Set(Component c, string field, object value) =>
        c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(c, value);

    /// <summary>
    /// Only components from this assembly are wired, and only they are reused as existing instances
    /// in Make.
    /// </summary>
    static readonly Assembly game = typeof(SceneController).Assembly;

    // Every reference of the game's components that the scene has left empty gets what the scene would hold: the
    // scene's one instance of a game component, else a child named after the field with that component; a blank
    // sprite, texture or clip.
    public static void WireAll()
    {
        // Persists across passes, so each component is wired exactly once.
        var done = new HashSet<Component>();
        while (true)
        {
            // Queried again on each pass, because Make may have added objects carrying game
            // components.
            var todo = All().SelectMany(g => g.GetComponents<MonoBehaviour>()).Where(c => c.GetType().Assembly == game && !done.Contains(c)).ToList();
            if (todo.Count == 0) break;
            foreach (var c in todo) { done.Add(c); Wire(c); }
        }
        prefabs.Clear();
    }

    static IEnumerable<GameObject> All() =>
        Host.SceneObjects().Concat(prefabs.SelectMany(p => p.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject)).ToList();

    static void Wire(Component c)
    {
        // Walks up from the concrete type to MonoBehaviour; DeclaredOnly lists each level's own
        // fields, private base fields included.
        for (var t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Only fields Unity serializes: public ones not marked NonSerialized, and private
                // ones marked SerializeField.
                if (f.IsNotSerialized || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
                // Unity's bool conversion treats destroyed objects as empty, so only live
                // references are kept.
                if (f.GetValue(c) is UnityEngine.Object o && o) continue;
                var value = Make(f.FieldType, f.Name, c);
                if (value != null) f.SetValue(c, value);
            }
    }

    static object Make(Type type, string name, Component owner)
    {
        if (type == typeof(GameObject)) return Obj(name, owner.transform);
        if (type == typeof(Transform) || type == typeof(RectTransform)) return Obj(name, owner.transform).transform;
        if (type == typeof(Sprite)) return Blank(name);
        if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(64, 64) { name = name };
        if (type == typeof(AudioClip)) return new AudioClip { name = name };
        // Other values, such as arrays, numbers and abstract types, get null and stay as they are.
        if (!type.IsSubclassOf(typeof(Component)) || type.IsAbstract) return null;
        if (type.Assembly == game)
        {
            // Every empty field of a game type gets the first instance found, so those fields
            // share one object.
            var existing = All().Select(g => g.GetComponent(type)).FirstOrDefault(x => x != null);
            if (existing != null) return existing;
        }
        // A Selectable gets an Image added before it, as buttons built by Button have.
        var go = Obj(name, owner.transform, type.IsSubclassOf(typeof(Selectable)) ? new[] { typeof(Image), type } : new[] { type });
        // Graphics other than Image stop catching raycasts, so created text never blocks taps.
        if (go.GetComponent(type) is Graphic g && !(g is Image)) g.raycastTarget = false;
        return go.GetComponent(type);
    }
}

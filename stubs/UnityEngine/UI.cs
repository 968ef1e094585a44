// Stand-in for the Unity engine's UI, events, event system and scene management
// (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.SceneManagement, UnityEngine.SocialPlatforms).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    /// <summary>
    /// Imitates Unity's UI, event, event system and scene classes, with scene loading and the
    /// active scene's name passed to Host.
    /// </summary>
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        // Listeners set up with the scene (target and method), copied and re-pointed when the tree is cloned;
        // those added at run time with AddListener are not copied, as in the engine.
        protected List<(Object target, string method)> persistent = new List<(Object, string)>();
        public void AddPersistentListener(Object target, string method) => persistent.Add((target, method));
        internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            copy.persistent = persistent.Select(p => (map.TryGetValue(p.target, out var t) ? t : p.target, p.method)).ToList();
            return copy;
        }
        protected void InvokePersistent(object[] args)
        {
            foreach (var (target, method) in persistent.ToList())
            {
                if (!target) continue;
                // A parameter past the event's arguments takes its default, the argument the scene would have set.
                var m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .First(x => x.Name == method && x.GetParameters().Skip(args.Length).All(p => p.IsOptional));
                try { m.Invoke(target, m.GetParameters().Select((p, i) => i < args.Length ? args[i] : p.DefaultValue).ToArray()); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (var call in calls.ToList())
                try { call(); } catch (Exception e) { Debug.LogException(e); }
        }
    }

}

namespace UnityEngine.EventSystems
{
    public partial class UIBehaviour : MonoBehaviour { }

    public class BaseEventData { public BaseEventData(EventSystem system) { } }
    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem system) : base(system) { }
    }
    public struct RaycastResult { public GameObject gameObject; }

    public partial class EventSystem : UIBehaviour
    {
        static EventSystem currentSystem;
        public static EventSystem current { get => currentSystem ? currentSystem : null; set => currentSystem = value; }
        public GameObject currentSelectedGameObject { get; private set; }
        void OnEnable() { current = this; }
        /// <summary>
        /// This stub only stores the object, while Unity also sends deselect and select events to
        /// the old and new selection.
        /// </summary>
        public void SetSelectedGameObject(GameObject go) => currentSelectedGameObject = go;

        // UI under a screen position: each active raycast target of a canvas whose screen rect holds it, top-most first.
        public void RaycastAll(PointerEventData data, List<RaycastResult> results)
        {
            foreach (var g in Host.SceneObjects().Reverse().Where(g => g.activeInHierarchy && g.GetComponentInParent<Canvas>() != null))
            {
                var graphic = g.GetComponent<UI.Graphic>();
                if (graphic == null || !graphic.enabled || !graphic.raycastTarget || !(g.transform is RectTransform rt)) continue;
                var group = g.GetComponentInParent<CanvasGroup>();
                if (group != null && !group.blocksRaycasts) continue;
                var s = rt.lossyScale; var p = rt.position; var r = rt.rect;
                if (new Rect(p.x + r.x * s.x, p.y + r.y * s.y, r.width * s.x, r.height * s.y).Contains(data.position))
                    results.Add(new RaycastResult { gameObject = g });
            }
        }
        /// <summary>
        /// This stub ignores pointerId and raycasts again at the mouse position, while Unity asks
        /// its input module about the pointer with that id.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId = -1)
        {
            var results = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = Input.mousePosition }, results);
            return results.Count > 0;
        }
    }
}

namespace UnityEngine
{
    public partial class Canvas : Behaviour
    {
        public int sortingOrder;
        /// <summary>
        /// This stub's body is empty, while Unity updates the layout and geometry of every canvas.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }
    public partial class CanvasRenderer : Component
    {
        float alpha = 1f;
        public void SetAlpha(float a) => alpha = a;
    }
    public partial class CanvasGroup : Behaviour
    {
        /// <summary>
        /// In this stub the field is plain, while Unity fades every graphic under the group by it.
        /// </summary>
        public float alpha = 1f;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;


    public abstract partial class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform => transform as RectTransform;
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
        // The fade is not drawn here: the alpha is set at once.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => canvasRenderer.SetAlpha(alpha);
    }
    public abstract partial class MaskableGraphic : Graphic { }

    public partial class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
        public bool preserveAspect;
    }
    public partial class RawImage : MaskableGraphic { public Texture texture; }
    public partial class Text : MaskableGraphic { public string text = ""; public int fontSize = 14; }

    public partial class Selectable : UIBehaviour { }
    public partial class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
    public partial class ScrollRect : UIBehaviour
    {
        /// <summary>
        /// In this stub the field is plain, while setting it in Unity scrolls the content.
        /// </summary>
        public Vector2 normalizedPosition;
        public float verticalNormalizedPosition { get => normalizedPosition.y; set => normalizedPosition.y = value; }
    }
    public partial class LayoutGroup : UIBehaviour { public float spacing; }
    public partial class VerticalLayoutGroup : LayoutGroup { }
    public partial class Shadow : UIBehaviour { }
    public partial class Outline : Shadow { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }

    public static partial class SceneManager
    {
        // The scene is built again by the builder that the host registered for its name, at the end of the frame.
        public static void LoadScene(string name) => Host.LoadScene(name);
        public static Scene GetActiveScene() => new Scene { name = Host.activeScene };
    }
}

namespace UnityEngine.SocialPlatforms
{
    // The namespace that MissionPopup names; no social platform is reached here.
    internal static class SocialPlatformsNamespace { }
}

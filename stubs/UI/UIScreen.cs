// Stand-in for uGUI's layout and graphic raycasting: where each UI object sits on the screen and what a screen point hits.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // A root screen-space canvas sits at the screen centre and covers the screen, so a UI object's world position
    // is its screen point (its rectangle's centre). A UI object's size is its rect size (else its sizeDelta); a zero
    // axis takes its parent's size (DefaultSize inside a layout group); layout groups write their children's local positions.
    internal static class UIScreen
    {
        internal static readonly Vector2 DefaultSize = new Vector2(100f, 40f);

        internal static Vector2 Size(Transform t)
        {
            RectTransform rt = t as RectTransform;
            Vector2 s = rt == null ? Vector2.zero : rt.rect.width != 0f || rt.rect.height != 0f ? rt.rect.size : rt.sizeDelta;
            if (s.x != 0f && s.y != 0f) return s;
            Vector2 fallback;
            if (t.parent == null || IsRootCanvas(t)) fallback = new Vector2(Screen.width, Screen.height);
            else if (InLayout(t)) fallback = DefaultSize;
            else fallback = Size(t.parent);
            return new Vector2(s.x != 0f ? s.x : fallback.x, s.y != 0f ? s.y : fallback.y);
        }

        internal static Rect ScreenRect(Transform t)
        {
            Vector3 p = t.position;
            Vector2 s = Size(t);
            return new Rect(p.x - s.x / 2f, p.y - s.y / 2f, s.x, s.y);
        }

        internal static Vector2 ScreenPoint(GameObject go)
        {
            Vector3 p = go.transform.position;
            return new Vector2(p.x, p.y);
        }

        static bool InLayout(Transform t)
        {
            LayoutGroup g = t.parent.GetComponent<LayoutGroup>();
            return g && g.enabled;
        }

        static bool IsRootCanvas(Transform t)
        {
            if (!t.GetComponent<Canvas>()) return false;
            for (Transform p = t.parent; p != null; p = p.parent)
                if (p.GetComponent<Canvas>()) return false;
            return true;
        }

        static IEnumerable<Transform> Roots()
        {
            foreach (GameObject go in EngineHost.SceneObjects)
                if (go.transform.parent == null) yield return go.transform;
        }

        // The layout pass (run at the end of each frame and before each pointer action): places root canvases and the
        // children of every active layout group. Only RectTransform hierarchies are UI.
        internal static void Apply()
        {
            foreach (Transform root in Roots()) Place(root, false);
        }

        static void Place(Transform t, bool inCanvas)
        {
            if (!(t is RectTransform) || !t.gameObject.activeSelf) return;
            Canvas c = t.GetComponent<Canvas>();
            if (c && !inCanvas && c.renderMode != RenderMode.WorldSpace)
                t.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            LayoutGroup g = t.GetComponent<LayoutGroup>();
            if (g && g.enabled) g.Place();
            for (int i = 0; i < t.childCount; i++) Place(t.GetChild(i), inCanvas || c);
        }

        // Every shown, enabled raycast-target graphic whose rectangle holds the point, topmost first: higher canvas
        // sorting order first, then later in drawing order (later sibling, deeper child). A disabled canvas or
        // graphic raycaster hides its subtree, and so does a CanvasGroup that does not block raycasts.
        internal static void Raycast(Vector2 point, List<RaycastResult> results)
        {
            var hits = new List<RaycastResult>();
            int index = 0;
            foreach (Transform root in Roots()) Collect(root, point, false, 0, 0, hits, ref index);
            hits.Sort((a, b) => a.sortingOrder != b.sortingOrder ? b.sortingOrder.CompareTo(a.sortingOrder) : b.index.CompareTo(a.index));
            for (int i = 0; i < hits.Count; i++)
            {
                RaycastResult r = hits[i];
                r.index = i;
                results.Add(r);
            }
        }

        static void Collect(Transform t, Vector2 point, bool inCanvas, int sorting, int depth, List<RaycastResult> hits, ref int index)
        {
            if (!(t is RectTransform) || !t.gameObject.activeSelf) return;
            Canvas c = t.GetComponent<Canvas>();
            if (c)
            {
                GraphicRaycaster gr = t.GetComponent<GraphicRaycaster>();
                if (!c.enabled || (gr && !gr.enabled)) return;
                if (!inCanvas || c.overrideSorting) sorting = c.sortingOrder;
                inCanvas = true;
            }
            CanvasGroup cg = t.GetComponent<CanvasGroup>();
            if (cg && cg.enabled && !cg.blocksRaycasts) return;
            Graphic g = t.GetComponent<Graphic>();
            index++;
            if (inCanvas && g && g.enabled && g.raycastTarget)
            {
                Rect r = ScreenRect(t);
                if (point.x >= r.x && point.x <= r.x + r.width && point.y >= r.y && point.y <= r.y + r.height)
                    hits.Add(new RaycastResult { gameObject = t.gameObject, screenPosition = point, sortingOrder = sorting, depth = depth, index = index });
            }
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), point, inCanvas, sorting, depth + 1, hits, ref index);
        }
    }
}

/*
 * Instantiates the ScrollList prefab and parents its ScrollListLight under parent. It sizes the
 * clip region to size.x by size.y × aspectResize around the local origin and returns the
 * configured list.
 */
using UnityEngine;

public static class ScrollListGenerator {
    public static ScrollListLight Generate(GameObject parent, Vector2 size, Vector2 position, float aspectResize, ResizeAnchor anchor = ResizeAnchor.Center) {
        var height = size.y * aspectResize;

        var original = Resources.Load("Prefabs/UI_Scroll/ScrollList") as GameObject;
        var scrollFromScene = Object.Instantiate(original) as GameObject;

        var scroll = scrollFromScene.GetComponentInChildren<ScrollListLight>();
        var t = scroll.transform;
        t.parent = parent.transform;
        // Assigning transform.parent keeps world scale and changes localScale, so the prefab's
        // local scale is restored here.
        t.localScale = original.transform.localScale;

        // For example, size.y 400 and aspectResize 0.5 give height 200. Bottom lowers the position
        // by 100, so the bottom edge stays where the full-size list's would be; Center leaves it
        // unchanged.
        switch (anchor) {
            case ResizeAnchor.Bottom:
                position.y -= (size.y - height) / 2;
                break;
            
            case ResizeAnchor.Top:
                position.y += (size.y - height) / 2;
                break;
        }

        t.localPosition = position;

        // The rect is centred on the origin, so its center is (0,0). The Vector4 holds center x,
        // center y, width and height.
        var region = new Rect(-size.x / 2, -height / 2, size.x, height);
        
        scroll.panel.baseClipRegion = new Vector4(region.center.x, region.center.y, region.width, region.height);
        scroll.SetDepth (1, 1);

        return scroll;
    }
}

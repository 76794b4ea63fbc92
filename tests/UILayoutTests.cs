using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The scenes holding these views are not written: each view is made as its scene would hold it.
public class UILayoutTests : GameTest
{
    static RectTransform Panel(Transform parent, float x, float width)
    {
        var panel = (RectTransform)new GameObject("panel", typeof(RectTransform)).transform;
        panel.SetParent(parent, false);
        panel.sizeDelta = new Vector2(width, 100);
        panel.localPosition = new Vector3(x, 0);
        return panel;
    }

    static ScrollRect ScrollView(float viewWidth, float contentWidth)
    {
        ScrollRect scroll = new GameObject("scroll", typeof(RectTransform), typeof(ScrollRect)).GetComponent<ScrollRect>();
        scroll.viewport = (RectTransform)scroll.transform;
        scroll.viewport.sizeDelta = new Vector2(viewWidth, 100);
        scroll.content = Panel(scroll.transform, 0, contentWidth);
        return scroll;
    }

    [Fact]
    public void ARectAndAScrollViewChildAreFoundWhereTheyLie()
    {
        RectTransform parent = Panel(null, 500, 1000);
        Assert.Equal(new Rect(50, -50, 100, 100), Panel(parent, 100, 100).RectInLocalRectangle(parent));

        // A 400 wide view on 1000 wide content: the cell 250 from its left edge comes to the view's middle.
        ScrollRect scroll = ScrollView(400, 1000);
        scroll.CenterOnChild(Panel(scroll.content, -250, 100));
        Assert.Equal(50f / 600, scroll.horizontalNormalizedPosition, 4);
    }

    [Fact]
    public void ASnappingViewOfFewerCellsThanItShowsRestsAtItsStart()
    {
        ScrollRect scroll = ScrollView(450, 200);
        scroll.content.gameObject.AddComponent<GridLayoutGroup>().cellSize = new Vector2(100, 100);
        Panel(scroll.content, -50, 100);
        Panel(scroll.content, 50, 100);
        scroll.gameObject.AddComponent<ViewportSnap>();
        EngineLoop.Frame(1f / 30);

        Assert.Equal(0f, scroll.content.anchoredPosition.x);
    }
}

/*
 * Drives the drawing feature end to end. Each test rebuilds the level with Play.Start and moves
 * and presses the mouse through Play.Draw or Engine.Mouse and Engine.Step. It then inspects the
 * GameObject named Drawing plus a running number, with its LineRenderer, colliders and
 * Rigidbody2D. Solid probes the Drawing layer at single points, so a collider's shape is checked
 * by where it is and is not hit. Fields set on DrawingManager apply to strokes drawn afterwards.
 */
using UnityEngine;
using Xunit;

public class DrawingTests
{
    /// <summary>
    /// Shifting 1 by the layer index gives the one-bit mask that limits Solid to drawings.
    /// </summary>
    static readonly int drawing = 1 << LayerMask.NameToLayer("Drawing");

    /// <summary>
    /// A zero direction turns the raycast into a point test: it hits only when a Drawing-layer
    /// collider covers (x, y).
    /// </summary>
    static bool Solid(float x, float y) => Physics2D.Raycast(new Vector2(x, y), Vector2.zero, Mathf.Infinity, drawing).collider != null;

    [Fact]
    public void AStrokeBecomesAReleasedSimplifiedBodyWithItsMassAndCentre()
    {
        Play.Start();
        // Five pressed samples, then a release at (3, 1).
        Play.Draw(0, 0, 1, 0.5f, 1.5f, 0.25f, 2, 0, 3, 1);

        GameObject line = Play.Find("Drawing0");
        Assert.Equal("DynamicScribble", line.tag);
        Assert.Equal(LayerMask.NameToLayer("Drawing"), line.layer);
        // (1.5, 0.25) lies on the chord from (1, 0.5) to (2, 0) and is simplified away.
        Assert.Equal(new Vector3[] { new Vector3(0, 0), new Vector3(1, 0.5f), new Vector3(2, 0), new Vector3(3, 1) }, line.GetComponent<LineRenderer>().positions);
        // (0.5, 0.25) and (2.5, 0.5) lie on drawn segments and (2.5, 0.55) is 0.05 off one, while
        // points 0.25 and 0.3 above stay outside, bounding the polygon's thickness.
        Assert.True(Solid(0.5f, 0.25f) && Solid(2.5f, 0.5f) && Solid(2.5f, 0.55f));
        Assert.False(Solid(0.5f, 0.5f) || Solid(2.5f, 0.8f));
        var body = line.GetComponent<Rigidbody2D>();
        Assert.False(body.isKinematic);
        // Six raw points (five sampled and the release point): mass 1 + 5.
        Assert.Equal(6f, body.mass);
        // Segments weighted by floor(length * 100) + 1, the one before the release point included.
        float w1 = 112, w2 = 56, w3 = 56, w4 = 142;
        // Lengths √1.25 ≈ 1.118, 0.559 twice and √2 ≈ 1.414 give weights 112, 56, 56 and 142 for
        // the segment midpoints; the dropped point (1.5, 0.25) still counts because the raw stroke
        // is weighed.
        Vector2 expected = (new Vector2(0.5f, 0.25f) * w1 + new Vector2(1.25f, 0.375f) * w2 + new Vector2(1.75f, 0.125f) * w3 + new Vector2(2.5f, 0.5f) * w4) / (w1 + w2 + w3 + w4);
        Assert.Equal(expected.x, body.centerOfMass.x, 3);
        Assert.Equal(expected.y, body.centerOfMass.y, 3);
        Assert.Null(line.GetComponent<EdgeCollider2D>());

        // An edge stroke keeps its own collider and leaves the polygon of the one before alone.
        Vector2[] outline = line.GetComponent<PolygonCollider2D>().points;
        Play.Get<DrawingManager>("DrawingManager").colliderType = ColliderTypeChoices.Edge_Collider;
        Play.Draw(0, 2, 1, 2, 2, 2);
        Assert.Equal(outline, line.GetComponent<PolygonCollider2D>().points);
        Assert.False(Play.Get<Rigidbody2D>("Drawing1").isKinematic);
        Assert.Equal(3, Play.Get<EdgeCollider2D>("Drawing1").points.Length);
    }

    [Fact]
    public void OnlyMovesFartherThanVerticesDistanceAreSampledAndATapLeavesNothing()
    {
        Play.Start();
        Play.Draw(0, 0);
        Assert.Null(Play.Find("Drawing0"));

        Play.Draw(0, 0, 0.05f, 0, 1, 0);

        // (0.05, 0) is within the sampling distance of (0, 0) and is dropped; (0, 0), (1, 0) and
        // the release make three raw points, so mass 3.
        Assert.Equal(2, Play.Get<LineRenderer>("Drawing0").positionCount);
        Assert.Equal(3f, Play.Get<Rigidbody2D>("Drawing0").mass);
    }

    [Fact]
    public void AZeroWidthStrokeIsDestroyedAndItsNumberReused()
    {
        Play.Start();
        DrawingManager manager = Play.Get<DrawingManager>("DrawingManager");
        manager.widthStart = manager.widthEnd = 0;
        Play.Draw(0, 0, 1, 0, 2, 0);
        // The failed stroke leaves its number free for the next one.
        Assert.Null(Play.Find("Drawing0"));

        manager.widthStart = manager.widthEnd = 0.2f;
        Play.Draw(0, 0, 1, 0, 2, 0);
        Assert.NotNull(Play.Find("Drawing0"));
    }

    [Fact]
    public void InCutModeTheColliderStopsGrowingOnceThePointerTouchesADrawing()
    {
        Play.Start();
        Play.Draw(0, 0, 1, 0, 2, 0, 3, 0);
        // Set after the first stroke, so only the vertical stroke below is cut.
        Play.Get<DrawingManager>("DrawingManager").overlapHandling = overlapHandlingChoices.Cut_After_Collision;

        foreach (float y in new[] { -1f, -0.5f, 0f, 0.5f, 1f })
        {
            Engine.Mouse(1.5f, y, true);
            Engine.Step();
        }

        // The renderer keeps all five presses, but the polygon's top stays at y = -0.5 while the
        // pointer goes on across the drawing at y = 0.
        Assert.Equal(5, Play.Get<LineRenderer>("Drawing1").positionCount);
        Assert.Equal(-0.5f, System.Linq.Enumerable.Max(Play.Get<PolygonCollider2D>("Drawing1").points, p => p.y), 3);

        // Released past the cut, the stroke still ends at it.
        Engine.Mouse(1.5f, 1f, false);
        Engine.Step();
        Assert.Equal(-0.5f, System.Linq.Enumerable.Max(Play.Get<PolygonCollider2D>("Drawing1").points, p => p.y), 3);
        // On release the renderer is rebuilt to end at the cut.
        Assert.Equal(new Vector3(1.5f, -0.5f), Play.Get<LineRenderer>("Drawing1").GetPosition(1));
    }

    [Fact]
    public void EraseModeDestroysTheTouchedDrawingAndEndsOnTheSecondRelease()
    {
        Play.Start();
        Play.Draw(0, 0, 1, 0, 2, 0);
        Play.Get<EraseButton>("EraseButton").EnableEraser();
        Color active = Play.Get<UnityEngine.UI.Image>("EraseButton").color;

        // Tapping the drawing erases it and erase mode stays on.
        Play.Draw(1, 0);
        Assert.Null(Play.Find("Drawing0"));
        Assert.True(Play.Get<DrawingManager>("DrawingManager").deleting);
        Play.Draw(5, 5);

        Assert.False(Play.Get<DrawingManager>("DrawingManager").deleting);
        Assert.NotEqual(active, Play.Get<UnityEngine.UI.Image>("EraseButton").color);
        Play.Draw(0, 0, 1, 0, 2, 0);
        // Unlike the zero-width case, erasing does not free the number, so the next stroke is
        // Drawing1.
        Assert.NotNull(Play.Find("Drawing1"));
    }
}

/*
 * Checks LineUtilityCustom.DouglasPeucker at tolerance 0.02. Points within tolerance of the chord
 * are dropped, ends and corners stay, and a pair comes back unchanged. The assembly attribute
 * turns off parallel runs for every test class, since they all share the static engine state that
 * Play.Start resets.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LineUtilityCustomTests
{
    [Fact]
    public void DropsPointsOnAStraightRunAndKeepsCornersAndEnds()
    {
        var points = new List<Vector2> { new Vector2(0, 0), new Vector2(1, 0.01f), new Vector2(2, 0), new Vector2(2, 1), new Vector2(2.01f, 2), new Vector2(2, 3) };

        var simplified = LineUtilityCustom.DouglasPeucker(points, 0.02f);

        // (1, 0.01) is 0.01 off the chord from (0, 0) to (2, 0), and (2.01, 2) is 0.01 off x = 2,
        // so only the corner and both ends remain.
        Assert.Equal(new[] { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 3) }, simplified);
    }

    [Fact]
    public void KeepsAPointJustOverTheToleranceAndTwoPointsAsTheyAre()
    {
        var bent = new List<Vector2> { new Vector2(0, 0), new Vector2(1, 0.03f), new Vector2(2, 0) };
        var pair = new List<Vector2> { new Vector2(0, 0), new Vector2(5, 5) };

        // 0.03 from the chord exceeds 0.02, so the middle point stays.
        Assert.Equal(3, LineUtilityCustom.DouglasPeucker(bent, 0.02f).Count);
        Assert.Equal(pair, LineUtilityCustom.DouglasPeucker(pair, 0.02f));
    }
}

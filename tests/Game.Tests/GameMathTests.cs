/*
 * Checks the static geometry helpers in GameMath with hand-worked points. These cover a diamond
 * polygon and its edge cases, a RectTransform box under position and scale, distance from a point
 * to a segment, the four-way swipe direction, and the screen bounds centred on the origin.
 */
using System.Collections.Generic;
using UnityEngine;
using ValroVo;
using ValroVo.Utils;
using Xunit;

namespace Game.Tests
{
    [Collection("InProcess")]
    public class GameMathTests
    {
        [Fact]
        public void PointInPolygonCountsCrossingsOnce()
        {
            // The diamond's vertices lie on the axes at ±100, so its edges are the lines |x| + |y|
            // = 100.
            var diamond = new List<Vector2> { new(0, 100), new(100, 0), new(0, -100), new(-100, 0) };
            Assert.True(GameMath.IsPointInPolygon(new Vector2(10, 0), diamond));
            // (0, 99) lies just inside the top vertex, where the ray from the point passes close
            // to that vertex.
            Assert.True(GameMath.IsPointInPolygon(new Vector2(0, 99), diamond));
            // At (60, 60), |x| + |y| = 120, which is past the edge.
            Assert.False(GameMath.IsPointInPolygon(new Vector2(60, 60), diamond));
            Assert.False(GameMath.IsPointInPolygon(new Vector2(-200, 0), diamond)); // ray through two vertices
            // A two-point polygon encloses no area, so even a point on its line is outside.
            Assert.False(GameMath.IsPointInPolygon(new Vector2(0, 0), new List<Vector2> { new(-1, -1), new(1, 1) }));
        }

        [Fact]
        public void PointInRectUsesItsPositionAndScale()
        {
            var rect = new GameObject().AddComponent<RectTransform>();
            rect.sizeDelta = new Vector2(100, 40);
            rect.localPosition = new Vector3(200, 50, 0);
            // The box is 100×40 scaled to 200×40 around (200, 50), spanning x 100 to 300 and y 30
            // to 70, which fits the cases below.
            rect.localScale = new Vector3(2, 1, 1);
            Assert.True(GameMath.IsPointInPolygonHelper(new Vector2(295, 65), rect));
            // x = 305 is past the right edge at 300, and y = 75 in the next line is above the top
            // at 70.
            Assert.False(GameMath.IsPointInPolygonHelper(new Vector2(305, 50), rect));
            Assert.False(GameMath.IsPointInPolygonHelper(new Vector2(200, 75), rect));
            // With Vector3.zero passed as the position, the box sits at the origin (x -100 to 100,
            // y -20 to 20), so (10, 0) is inside.
            Assert.True(GameMath.IsPointInPolygonHelper(new Vector2(10, 0), rect, Vector3.zero));
        }

        [Fact]
        public void SegmentDistanceMeasuresToTheNearestPointOfTheSegment()
        {
            Vector2 a = new(0, 0), b = new(100, 0);
            // Past the end of the segment the nearest point is the endpoint: √(30² + 40²) = 50.
            // Within its span, the distance is the perpendicular one, 40.
            Assert.Equal(50, GameMath.GetPointToSegDistance(new Vector2(-30, 40), a, b), 3);
            Assert.Equal(50, GameMath.GetPointToSegDistance(new Vector2(130, -40), a, b), 3);
            Assert.Equal(40, GameMath.GetPointToSegDistance(new Vector2(60, 40), a, b), 3);
        }

        [Fact]
        public void CheckDirSortsASwipeIntoFourSectors()
        {
            // A zero vector gives no direction.
            Assert.Equal(EDir.Invalid, GameMath.CheckDir(Vector2.zero));
            Assert.Equal(EDir.Up, GameMath.CheckDir(new Vector2(0, 5)));
            Assert.Equal(EDir.Left, GameMath.CheckDir(new Vector2(-5, 0)));
            // The larger of |x| and |y| picks the axis: (10, -3) is Right and (-3, -10) is Down.
            Assert.Equal(EDir.Right, GameMath.CheckDir(new Vector2(10, -3)));
            Assert.Equal(EDir.Up, GameMath.CheckDir(new Vector2(3, 10)));
            Assert.Equal(EDir.Left, GameMath.CheckDir(new Vector2(-10, 3)));
            Assert.Equal(EDir.Down, GameMath.CheckDir(new Vector2(-3, -10)));
        }

        [Fact]
        public void ScreenBoundsAreTheDesignSizeCentredOnTheOrigin()
        {
            // The bounds are ±540 by ±960 and inclusive: the corner point is in, and 541 or -961
            // is out.
            Assert.True(GameMath.InScreen(new Vector2(540, -960)));
            Assert.False(GameMath.InScreen(new Vector2(541, 0)));
            Assert.False(GameMath.OutOfScreen(new Vector2(-540, 960)));
            Assert.True(GameMath.OutOfScreen(new Vector2(0, -961)));
        }
    }
}

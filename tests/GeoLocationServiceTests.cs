/*
 * Checks point-in-region on a concave L shape: inside its upright arm, outside in its notch and
 * beyond its right edge.
 */
using System.Drawing;
using Xunit;

namespace Weltetor.Wildcat.Utils.Tests
{
    public class GeoLocationServiceTests
    {
        [Fact]
        public void IsPointInsideRegion_ConcavePolygon()
        {
            Point[] lShape =
            {
                new Point(0, 0), new Point(10, 0), new Point(10, 4),
                new Point(4, 4), new Point(4, 10), new Point(0, 10)
            };

            Assert.True(GeoLocationService.IsPointInsideRegion(lShape, new Point(2, 8)));
            // (7,7) lies inside the bounding box but within the notch x 4–10, y 4–10.
            Assert.False(GeoLocationService.IsPointInsideRegion(lShape, new Point(7, 7)));
            Assert.False(GeoLocationService.IsPointInsideRegion(lShape, new Point(15, 5)));
        }
    }
}

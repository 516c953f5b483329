/*
 * Tests whether a point lies inside a polygon by turning the vertices into a GDI+ path, then a
 * region, and asking that region.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Weltetor.Wildcat.Utils
{
    public class GeoLocationService
    {
        // Determinar si un punto esta dentro de un poligono
        // https://docs.microsoft.com/en-us/dotnet/api/system.drawing.drawing2d.graphicspath?view=net-5.0
        // https://docs.microsoft.com/en-us/dotnet/api/system.drawing.region.isvisible?view=net-5.0
        public static bool IsPointInsideRegion(Point[] polygon, Point point)
        {
            using GraphicsPath testPath = new GraphicsPath();
            testPath.AddPolygon(polygon);

            using Region testRegion = new Region(testPath);
            return testRegion.IsVisible(point);
        }
    }
}

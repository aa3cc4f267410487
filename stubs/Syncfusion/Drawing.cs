// Stand-in for the geometry types of Syncfusion.Drawing (Syncfusion is not served by the registry):
// positions and sizes in points.
namespace Syncfusion.Drawing;

public record struct PointF(float X, float Y);

public record struct SizeF(float Width, float Height);

public record struct RectangleF(float X, float Y, float Width, float Height)
{
    public float Bottom => Y + Height;
}

// Stand-in for the UWP types Windows.Foundation.Point, Windows.UI.Color and Windows.UI.Colors:
// plain values, no rendering.
namespace Windows.Foundation
{
    public struct Point
    {
        public double X { get; set; }
        public double Y { get; set; }

        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}

namespace Windows.UI
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }

    public static class Colors
    {
        public static Color Black => Color.FromArgb(255, 0, 0, 0);
    }
}

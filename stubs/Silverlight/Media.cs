// Stand-in for the Silverlight runtime's System.Windows.Media brushes and colours and
// System.Windows.Shapes.Rectangle: a plain replacement, draws nothing; they hold values only.
namespace System.Windows.Media
{
    /// <summary>
    /// Colours and brushes only hold values. Unlike Silverlight's Color, this one exposes no A, R,
    /// G or B to read back.
    /// </summary>
    public struct Color
    {
        readonly byte a, r, g, b;

        internal Color(byte a, byte r, byte g, byte b)
        {
            this.a = a;
            this.r = r;
            this.g = g;
            this.b = b;
        }
    }

    public static class Colors
    {
        public static Color Black { get { return new Color(255, 0, 0, 0); } }
        public static Color White { get { return new Color(255, 255, 255, 255); } }
        public static Color Blue { get { return new Color(255, 0, 0, 255); } }
        public static Color DarkGray { get { return new Color(255, 169, 169, 169); } }
    }

    public class Brush { }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; private set; }
    }
}

namespace System.Windows.Shapes
{
    using System.Windows.Media;

    public class Rectangle : FrameworkElement
    {
        public Brush Fill { get; set; }
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; }
    }
}

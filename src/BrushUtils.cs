/*
 * Builds a two-stop diagonal gradient brush for WPF, fading from one RGB colour at the top-left
 * corner to another at the bottom-right, with both stops sharing the same alpha.
 */
using System.Windows;
using System.Windows.Media;

namespace IxteNor
{
    public class BrushUtils
    {
        public static LinearGradientBrush getBrush(byte alpha, byte r1, byte g1, byte b1, byte r2, byte g2, byte b2)
        {
            // StartPoint and EndPoint default to relative units, so (0,0) to (1,1) runs corner to
            // corner of whatever area the brush paints, at any size.
            LinearGradientBrush brush = new LinearGradientBrush()
            {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(1, 1)
            };

            GradientStop startGradStop = new GradientStop();
            startGradStop.Color = Color.FromArgb(alpha, r1, g1, b1);
            startGradStop.Offset = 0;
            GradientStop endGradStop = new GradientStop();
            endGradStop.Color = Color.FromArgb(alpha, r2, g2, b2);
            endGradStop.Offset = 1;

            brush.GradientStops.Add(startGradStop);
            brush.GradientStops.Add(endGradStop);

            return brush;
        }
    }
}

// Stand-in for DynamicDataDisplay's DataRect (a renderer library, not served): a small replacement
// written from this project's callers (026 viewport restrictions): a rectangle in data coordinates.
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay
{
    public struct DataRect
    {
        public DataRect(double xMin, double yMin, double width, double height)
        {
            XMin = xMin;
            YMin = yMin;
            Width = width;
            Height = height;
        }

        /// <summary>The empty rectangle, as <see cref="Rect.Empty"/>: no position and negative size.</summary>
        public static DataRect Empty { get; } = new DataRect(double.PositiveInfinity, double.PositiveInfinity, double.NegativeInfinity, double.NegativeInfinity);

        public double XMin { get; }
        public double YMin { get; }
        public double Width { get; }
        public double Height { get; }
        public double XMax => XMin + Width;
        public double YMax => YMin + Height;
        public bool IsEmpty => Width < 0;

        public static DataRect Create(double xMin, double yMin, double xMax, double yMax)
        {
            return new DataRect(xMin, yMin, xMax - xMin, yMax - yMin);
        }

        public static implicit operator DataRect(Rect rect)
        {
            return rect.IsEmpty ? Empty : new DataRect(rect.X, rect.Y, rect.Width, rect.Height);
        }
    }
}

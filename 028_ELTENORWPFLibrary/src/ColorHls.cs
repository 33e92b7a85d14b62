namespace ELTENOR.WPFLibrary
{
    /// <summary>
    /// A colour as hue (degrees, 0 to 360), lightness, saturation and alpha (each 0 to 1).
    /// </summary>
    public struct ColorHls
    {
        public double H;
        public double L;
        public double S;
        public double A;
    }
}

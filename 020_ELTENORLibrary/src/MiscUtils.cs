namespace ELTENOR.Library
{
    public static class MiscUtils
    {
        public static void Swap<T>(ref T a, ref T b)
        {
            T temp = a;
            a = b;
            b = temp;
        }

        /// <summary>
        /// Largest size with the aspect ratio of width x height that fits the container.
        /// </summary>
        public static void CalcAspect(out double w, out double h, double containerWidth, double containerHeight, double width, double height)
        {
            if (containerWidth * height > containerHeight * width)
            {
                h = containerHeight;
                w = height == 0 ? 0 : containerHeight * width / height;
            }
            else
            {
                w = containerWidth;
                h = width == 0 ? 0 : containerWidth * height / width;
            }
        }
    }
}

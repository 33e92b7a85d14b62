namespace LorreTra.IxtaLinProvider
{
	using System;

	using ELTENOR.Sample;

	[Serializable]
	public class IxtaLinCustomComponents : ICustomComponents
    {
         public string[] Names 
        { 
            get 
            {
                return IxtaLinCustomComponents.HEADINGS;
            }
        }

        public double[] Values { get; private set; }

        public IxtaLinCustomComponents(UInt16[] values)
        {
            // Extra raw values beyond the eight headings are dropped, and shorter input gives
            // fewer values. Names always reports all eight, so Names and Values can differ in
            // length.
            int len = Math.Min(values.Length, HEADINGS.Length);
            this.Values = new double[len];
            for (int ii = 0; ii < len; ii++)
            {
                this.Values[ii] = values[ii];
            }
        }

        public IxtaLinCustomComponents(double[]values)
        {
            // Cloning the array keeps DeepCopy's result independent of the source array.
            this.Values = (double[])values.Clone();
        }

        public ICustomComponents DeepCopy()
        {
            return new IxtaLinCustomComponents(this.Values);
        }

        private static readonly string[] HEADINGS = { "Channel 1", "Channel 2", "Channel 3", "Channel 4", "Channel 5", "Unknown 1", "Total", "Unknown 2" };
    }
}

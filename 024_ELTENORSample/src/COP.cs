namespace ELTENOR.Sample
{
    #region class COP

    /// <summary>
    /// Replacement for COP platform datatype
    /// </summary>
    public struct COP
    {

        /// <summary>
        /// Shortcut for COP(0, 0)
        /// </summary>
        public static COP Zero { get; } = new COP(0, 0);

        /// <summary>
        /// Shortcut for COP(NaN, NaN)
        /// </summary>
        public static COP Empty { get; } = new COP(double.NaN, double.NaN);

        /// <summary>
        /// X coordinate of the centre of pressure; NaN marks it as unset, as in Empty.
        /// </summary>
        public double COPx;

        /// <summary>
        /// Y coordinate of the centre of pressure; IsSet needs both coordinates to be non-NaN.
        /// </summary>
        public double COPy;

        /// <summary>
        /// Flag denoting whether both COP coordinates are set to valid numerical values
        /// </summary>
        public bool IsSet => !double.IsNaN(COPx) && !double.IsNaN(COPy);

        /// <summary>
        /// CTOR initializing both COPx and COPy to the specified values
        /// </summary>
        public COP(double copX, double copY)
        {
            COPx = copX;
            COPy = copY;
        }

        /// <summary>
        /// Serializes the object instance to a string
        /// </summary>
        public override string ToString() { return string.Format("{0}, {1}", COPx, COPy); }
    }

    #endregion
}

namespace LorreTra.PascoProvider
{
    // Primary plate mode for Pasco config view model
    public enum PrimaryPlateAssignment
    {
        /// <summary>
        /// The constructor treats Primary_Single as Single and everything else as Dual.
        /// </summary>
        Single,
        Dual
    }

    // Auxiliary plate assignment (single/dual) for Pasco config view model
    public enum AuxPlateAssignment
    {
        /// <summary>
        /// None adds no aux flag to TargetPlatformType.
        /// </summary>
        None,
        Single,
        Dual
    }
}

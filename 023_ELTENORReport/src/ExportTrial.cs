/*
 * Export trial selection modes; AllTrials is zero, so it is the default.
 */
namespace ELTENOR.Report
{
    public enum ExportTrial
    {
        AllTrials,

        AllTrialsFlat,

        MaxResult,

        MinResult,

        MaxOfKeyResult,

        MinOfKeyResult
    }    
}

/*
 * Bit flags for optional export fields; each value is a distinct power of two, so they combine
 * with OR.
 */
using System;

namespace ELTENOR.Report
{
    [Flags]
    public enum ExportInclude
    {
        AthleteExtId = 1,
        AthleteDateOfBirth = 2,
        AthleteGender = 4,
        AthleteNotes = 8,
        TestNotes = 16,
        AthleteId = 32,
        TestParameters = 64,
    }
}

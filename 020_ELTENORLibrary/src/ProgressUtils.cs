/*
 * Defines the vocabulary and contracts for reporting operation progress: enums for level, phase,
 * state and logging choice, then three interfaces. IProgress takes a double value with status
 * text. IProgressSequence is a named sequence with reference counting that records counts, values,
 * updates and exceptions and can describe its live state. IProgressUpdater is a disposable
 * reporter exposing value, count, info and state flags, with shortcuts for each outcome plus Sync
 * and Snapshot.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ELTENOR.Library
{
    /// <summary>
    /// Numbered 0 to 4 in the listed order, so levels can be compared numerically, with None as the
    /// default.
    /// </summary>
    public enum OperationLevel
    {
        None        = 0,
        Trace       = 1,
        Verbose     = 2,
        Debug       = 3,
        Information = 4
    }

    public enum OperationPhase
    {
        /// <summary>
        /// Invalid is pinned to 0, so an unset OperationPhase reads as Invalid; the remaining
        /// phases follow from 1 upward.
        /// </summary>
        Invalid = 0,
        Single,
        Start,
        Active,
        Finish,
        Success,
        Warning,
        Error,
        Cancel
    }

    /// <summary>
    /// Initial has value 0, so an unset ProgressState reads as Initial; the order of the other
    /// members fixes their numeric values.
    /// </summary>
    public enum ProgressState
    {
        Initial,
        Reset,
        None,
        Pending,
        Continue,
        Update,
        Info,
        Done,
        Success,
        Warning,
        Error,
        Cancel,
        Skip,
        Active,
        Count,
        Value,
        Question,
        Remove,
        Custom,
        Stopping
    }

    /// <summary>
    /// Default has value 0 and is what most logged parameters below fall back to when omitted.
    /// </summary>
    public enum ProgressLogged
    {
        Default,
        Yes,
        No,
        Stack
    }

    public interface IProgress
    {
        void UpdateProgress(double progress, string status);
    }

    public interface IProgressSequence
    {
        string Name { get; }
        bool IncRefs();
        bool DecRefs();

        string GetLiveInfo();

        void Reset(string info = null, bool resetState = false);
        /// <summary>
        /// A null progressState passes no explicit state; count defaults to 1, so a bare call
        /// counts one item.
        /// </summary>
        void Count(string info, int count = 1, ProgressState? progressState = null, ProgressLogged logged = ProgressLogged.Default);
        void Value(string info, int value = 1, ProgressState? progressState = null, ProgressLogged logged = ProgressLogged.Default);
        string Exception(string info, Exception ex, int value);
        object Update(string info, ProgressState? progressState = null, ProgressLogged logged = ProgressLogged.Default);

        void UpdateInfo(string info);
    }

    public interface IProgressUpdater : IDisposable
    {
        int ProgressValue { get; }
        int ProgressCount { get; }
        string ProgressInfo { get; }
        bool IsEmpty { get; }
        bool IsAlive { get; }
        bool IsFinished { get; }
        ProgressState State { get; }
        bool IsMessage { get; }

        void Reset(string info = null);
        void Count(string info, int count = 1, ProgressState? progressState = null, ProgressLogged logged = ProgressLogged.Default);
        void Value(string info, int value = 1, ProgressState? progressState = null, ProgressLogged logged = ProgressLogged.Default);
        void Skip(int value = 1);
        /// <summary>
        /// Unlike the neighbouring reporters, Information defaults logged to Yes instead of
        /// Default.
        /// </summary>
        void Information(string info, int value = 1, ProgressLogged logged = ProgressLogged.Yes);
        void Success(string info, int value = 1);
        void Warning(string info, int value = 1);
        void Error(string info, int value = 1);
        void Cancel(string info, int value = 1);
        void ExceptionValue(string info, Exception ex, int value = 1);

        void Exception(string info, Exception ex);
        void Update(string info, ProgressState? progressState = null, ProgressLogged logged = ProgressLogged.Default);
        void UpdateInfo(string info);

        void Sync(string info = null, ProgressState? progressState = null);

        IProgressUpdater Snapshot(int take = 0);
    }
}

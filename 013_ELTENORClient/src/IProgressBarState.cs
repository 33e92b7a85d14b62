using ELTENOR.Library;
using System.ComponentModel;

namespace ELTENOR.Client
{
    /// <summary>
    /// The overall current state of the progress bar.
    /// </summary>
    public interface IProgressBarState : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the progress bar state.
        /// </summary>
        /// <remarks>
        /// <see cref="ProgressState.Skip"/> should be ignored as it's
        /// the internal non-displayed state that is not officially active or available
        /// for use.
        /// </remarks>
        ProgressState State { get; }

        /// <summary>
        /// Gets the total unit count for the current progress.
        /// </summary>
        /// <remarks>
        /// Zero for no value to display or nothing progress wise (hence Status).
        /// </remarks>
        int Count { get; }

        /// <summary>
        /// Gets the result position for the current count.
        /// </summary>
        /// <remarks>
        /// If count is zero, this is zero also or value Info.
        /// Values greater than <see cref="Count"/> should be considered an Info only.
        /// </remarks>
        int Value { get; }

        /// <summary>
        /// Gets the info.
        /// </summary>
        string Info { get; }

        /// <summary>
        /// Gets if the Info should be shown (non-empty).
        /// </summary>
        bool IsInfo { get; }

        /// <summary>
        /// Gets if the Value should be shown.
        /// </summary>
        /// <remarks>
        /// The count is taken as a Normal (hence greater than zero)
        /// as if it's zero show Info.
        /// </remarks>
        bool IsValued { get; }

        /// <summary>
        /// Gets if the Value should be shown throughout a sequence of items
        /// or a single only.
        /// </summary>
        /// <remarks>
        /// It is implied the count is greater than 1 for this.
        /// </remarks>
        bool IsMultiValued { get; }

        /// <summary>
        /// Gets a value indicating if there is no progress to show.
        /// </summary>
        bool IsEmpty { get; }

        /// <summary>
        /// Gets a value indicating if there is some active progress.
        /// </summary>
        /// <remarks>
        /// Complete or cancel status needs to then be checked.
        /// </remarks>
        bool IsAlive { get; }

        /// <summary>
        /// Gets a value indicating if the progress has completed.
        /// </summary>
        bool IsFinished { get; }

        /// <summary>
        /// Gets a value indicating if the progress has been completed normally.
        /// </summary>
        bool IsComplete { get; }

        /// <summary>
        /// Gets a value indicating if the progress has ended in error.
        /// </summary>
        bool IsError { get; }

        /// <summary>
        /// Gets a value indicating if the progress has ended in defects.
        /// </summary>
        bool IsWarning { get; }

        /// <summary>
        /// Gets a value indicating if the progress has been success oriented.
        /// </summary>
        bool IsSuccess { get; }

        /// <summary>
        /// Gets a value indicating if the progress has been cancelled.
        /// </summary>
        bool IsCancel { get; }

        /// <summary>
        /// Gets a value indicating if the progress isn't interested in the info.
        /// </summary>
        bool IsMessage { get; }
        /// <summary>
        /// Gets a value indicating if the progress is done, read separately from IsFinished.
        /// IsFinishedAndDone covers the case where the progress has finished and the info is
        /// available.
        /// </summary>
        bool IsDone { get; }

        /// <summary>
        /// Gets a value indicating if the progress has finished and the info is available.
        /// </summary>
        bool IsFinishedAndDone { get; }

        /// <summary>
        /// Gets a value indicating if there is some active progress not finished.
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// Gets the normalised progress in the range 0 to 1.
        /// </summary>
        double Normal { get; }

        /// <summary>
        /// Gets the percentage progress taking <see cref="IsMultiValued"/> into
        /// account via integers.
        /// </summary>
        double Percent { get; }

        /// <summary>
        /// Gets a progress info string of the result of the progress.
        /// </summary>
        string ProgressInfo { get; }

        /// <summary>
        /// Gets a message info string of the result of the progress.
        /// </summary>
        string MessageState { get; }
    }
}

using ELTENOR.Library;

namespace ELTENOR.Client
{
    /// <summary>
    /// Uses <see cref="IProgressUpdater"/> to update one or more progress bars.
    /// </summary>
    public interface IProgressBarUpdate
    {
        /// <summary>
        /// Update an action step progress or unit progress (if this launches an action or multi update).
        /// </summary>
        /// <param name="state">The progress state.</param>
        /// <param name="count">The upper limit value.</param>
        /// <param name="value">The current progress value.</param>
        /// <param name="info">The current progress display string.</param>
        /// <remarks>
        /// The <see cref="ProgressState.Exit"/> should be ignored and it can't
        /// be published in any event.
        /// </remarks>
        void Update(ProgressState state, int count, int value, string info);

        /// <summary>
        /// Clear the progress as though the state was <see cref="ProgressState.None"/>.
        /// </summary>
        /// <remarks>
        /// The <see cref="ProgressState.Exit"/> should be ignored and it can't
        /// be published in any event.
        /// </remarks>
        void Clear();
    }
}

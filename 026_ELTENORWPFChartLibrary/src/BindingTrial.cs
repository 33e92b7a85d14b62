/*
 * Exposes a Trial's start and end times as bindable dependency properties and writes every change
 * back into that Trial, keeping start no later than end. Jump is stored and cleared here but not
 * otherwise used by this class. ClearBindings detaches the trial before removing bindings, so the
 * trial stops receiving updates.
 */
using System;
using System.Windows;
using System.Windows.Data;
using ELTENOR.Model;
using ELTENOR.Library;

namespace ELTENOR.WPFChartLibrary
{
    public class BindingTrial : DependencyObject
    {
        public static readonly DependencyProperty StartTimeProperty = DependencyProperty.Register("StartTime",
            typeof(double), typeof(BindingTrial), new FrameworkPropertyMetadata(OnStartTimeChanged));

        public static readonly DependencyProperty EndTimeProperty = DependencyProperty.Register("EndTime",
            typeof(double), typeof(BindingTrial), new FrameworkPropertyMetadata(OnEndTimeChanged));

        public Trial Trial { get; private set; }
        public Jump Jump { get; private set; }

        private static void OnStartTimeChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            (element as BindingTrial)?._UpdateTrialOnChange();
        }

        private static void OnEndTimeChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            (element as BindingTrial)?._UpdateTrialOnChange();
        }

        public double StartTime
        {
            get { return (double)GetValue(StartTimeProperty); }
            set { SetValue(StartTimeProperty, value); }
        }

        public double EndTime
        {
            get { return (double)GetValue(EndTimeProperty); }
            set { SetValue(EndTimeProperty, value); }
        }

        /// <summary>
        /// StartTime and EndTime are set before Trial, so the change callbacks raised here see a
        /// null Trial and leave the trial's own values untouched.
        /// </summary>
        public BindingTrial(Trial trial, Jump jump)
        {
            StartTime = trial.StartTime;
            EndTime = trial.EndTime;
            Trial = trial;
            Jump = jump;
        }

        public void ClearBindings()
        {
            // Nulling Trial first means any callback raised while bindings are cleared cannot
            // write into the old trial.
            Jump = null;
            Trial = null;
            BindingOperations.ClearAllBindings(this);
        }

        /// <summary>
        /// Min and Max reorder crossed values: StartTime 5 with EndTime 3 stores 3 and 5 in the
        /// trial.
        /// </summary>
        private void _UpdateTrialOnChange()
        {
            if (Trial != null)
            {
                Trial.StartTime = Math.Min(StartTime, EndTime);
                Trial.EndTime = Math.Max(StartTime, EndTime);
            }
        }
    }
}

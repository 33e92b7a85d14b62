/*
 * Setting ResultTerm or DisplayJump rebuilds the bars at once, re-reading every trial and handing
 * barList a new list. Each trial's result is looked up by the term's result and limb, and its
 * magnitude becomes the bar value. The largest value is then stamped on every bar as their common
 * maximum before the list is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ELTENOR.Model;

namespace ELTENOR.WPFLibrary
{
    /// <summary>
    /// A bar for each trial of DisplayJump, showing the trial's value of ResultTerm; trials
    /// without that result are left out.
    /// </summary>
    public partial class ResultChartControl : UserControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(ResultChartControl));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        private ResultTerm _ResultTerm;
        public ResultTerm ResultTerm
        {
            get { return _ResultTerm; }
            set
            {
                _ResultTerm = value;
                // The rebuild ignores which property changed, so while either one is still null
                // the chart is empty.
                _UpdateBars();
            }
        }

        private Jump _DisplayJump;
        public Jump DisplayJump
        {
            get { return _DisplayJump; }
            set
            {
                _DisplayJump = value;
                _UpdateBars();
            }
        }

        public ResultChartControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Bars share one scale, from 0 to the largest magnitude among them.
        /// </summary>
        private void _UpdateBars()
        {
            var bars = new List<ResultChartBar>();
            if (DisplayJump != null && ResultTerm != null)
            {
                foreach (Trial trial in DisplayJump.Trials)
                {
                    // A trial without a ResultContainer yields null here, so it gets no bar.
                    EvaluationResult result = trial.ResultContainer?.FindResult(ResultTerm.Result, ResultTerm.ResultLimb, null);
                    if (result != null && result.IsValid)
                    {
                        // The bar length uses the absolute value, while the label text comes
                        // unchanged from the result.
                        bars.Add(new ResultChartBar(trial.Number.ToString(), Math.Abs(result.ResultValue), result.ResultValueWithUnitString));
                    }
                }
            }
            // With no bars the maximum stays 0. With values 3, 7 and 5, every bar gets 7, so each
            // bar's share of the scale is its value divided by 7.
            double maximum = bars.Count > 0 ? bars.Max(b => b.Value) : 0;
            foreach (var bar in bars)
            {
                bar.Maximum = maximum;
            }
            barList.ItemsSource = bars;
        }
    }

    /// <summary>
    /// One bar of a ResultChartControl.
    /// </summary>
    public class ResultChartBar
    {
        public string Label { get; }
        public double Value { get; }
        public string ValueText { get; }
        /// <summary>
        /// Settable because the maximum is known only after every bar exists.
        /// </summary>
        public double Maximum { get; set; }

        public ResultChartBar(string label, double value, string valueText)
        {
            Label = label;
            Value = value;
            ValueText = valueText;
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ELTENOR.Model;

namespace ELTENOR.WPFLibrary
{
    /// <summary>
    /// A line through the best (largest) value of each test of an athlete's history, oldest on
    /// the left.
    /// </summary>
    public partial class HistoryGraph : UserControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(HistoryGraph));

        public static readonly DependencyProperty ResultTitleProperty = DependencyProperty.Register("ResultTitle", typeof(string), typeof(HistoryGraph));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string ResultTitle
        {
            get { return (string)GetValue(ResultTitleProperty); }
            set { SetValue(ResultTitleProperty, value); }
        }

        public HistoryGraph()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The history comes newest first; null or tests without a value draw nothing for them.
        /// </summary>
        public void SetHistory(IList<HistoryResult> history)
        {
            var points = new PointCollection();
            if (history != null)
            {
                int x = 0;
                foreach (HistoryResult item in history.Reverse())
                {
                    if (item.ResultCount > 0)
                    {
                        // Y grows downwards on screen, so values are negated to plot upwards.
                        points.Add(new Point(x++, -item.MaxResult));
                    }
                }
            }
            historyLine.Points = points;
        }
    }
}

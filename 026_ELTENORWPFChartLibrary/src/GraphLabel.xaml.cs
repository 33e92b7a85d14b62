/*
 * User control that shows a text label and carries an arbitrary Data object, handing that object
 * to Clicked subscribers in GraphLabelClickedEventArgs when the label receives a left mouse button
 * press.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace ELTENOR.WPFChartLibrary
{
    public partial class GraphLabel: UserControl
    {
        public EventHandler<GraphLabelClickedEventArgs> Clicked;

        public object Data { get; private set; }

        public GraphLabel(string labelText, object data = null)
        {
            InitializeComponent();
            label.Content = labelText;
            Data = data;
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Clicked?.Invoke(sender, new GraphLabelClickedEventArgs(Data));
        }
    }
}

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using ELTENOR.Library;

namespace ELTENOR.WPFClientLibrary
{
    public class XamlPlateVisual : WPFPlateVisual, IXamlPlateVisual
    {
        public string Xaml { get; }

        public Rect Area { get; }

        public XamlPlateVisual(string xaml, Rect area)
        {
            Xaml = xaml;
            Area = area;
        }

        /// <summary>
        /// Loads the markup and wraps it in a Border, which UpdatePosition sizes and places. Any
        /// parse failure gives null, and positioning is then skipped.
        /// </summary>
        protected override object GetVisual()
        {
            try
            {
                using (var stream = Xaml.ToStream())
                {
                    var child = XamlReader.Load(stream) as FrameworkElement;
                    var presenter = new ContentPresenter { Content = child };
                    var border = new Border { Child = presenter };
                    return border;
                }
            }
            catch (Exception)
            {
                return null;
            }

        }

        public override void UpdatePosition(double zoom)
        {
            if (!(Visual is Border border))
            {
                return;
            }
            // Area is in plate units. With inverted Y the edges are mirrored, so the upper of the
            // two mapped edges is used as top and the height still extends downward.
            Canvas.SetLeft(border, CalcPosX(zoom, Area.Left)); 
            Canvas.SetTop(border, Math.Min(CalcPosY(zoom, Area.Top), CalcPosY(zoom, Area.Bottom)));

            border.Width = CalcWidth(zoom, Area.Width);
            border.Height = CalcHeight(zoom, Area.Height);
        }
    }
}

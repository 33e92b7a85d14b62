/*
 * Exposes a supplied Geometry as a WPF Shape, so the usual fill and stroke apply; DefiningGeometry
 * returns that same object.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ELTENOR.WPFClientLibrary
{
    public class GeometryShape : Shape
    {
        private Geometry _geometry;

        public GeometryShape(Geometry geometry)
        {
            _geometry = geometry;
        }
        protected override Geometry DefiningGeometry
        {
            get { return _geometry; }
        }
    }
}

/*
 * Points visual whose closed, filled and smooth-join settings are read-only.
 */
using System.Windows;

namespace ELTENOR.WPFClientLibrary
{
    public interface IPathPlateVisual: IPointsPlateVisual
    {
        bool IsClosed { get; }
        bool IsFilled { get; }
        bool IsSmoothJoin { get; }
    }
}

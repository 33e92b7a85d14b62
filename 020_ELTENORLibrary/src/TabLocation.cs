using System.Linq;

namespace ELTENOR.Library
{
    /// <summary>
    /// A location for a tabbed UI item in (x,y) 2D co-ordinates.
    /// </summary>
    public class TabLocation
    {
        /// <summary>
        /// x Location
        /// </summary>
        public int X { get; }
        /// <summary>
        /// y Location
        /// </summary>
        public int Y { get; }

        /// <summary>
        /// Consruct a TabLocation from (x,y) co-ordinates. 
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public TabLocation(int x, int y)
        {
            // Instances are immutable. Every move returns a new TabLocation.
            X = x; Y = y;
        }

        /// <summary>
        /// Generate a new tab location coordinates based on moving in a specific direction from this given location
        /// </summary>
        /// <param name="direction">Required tab direction</param>
        /// <returns>New tab coordinates calculated by moving in the required direction from this location</returns>
        public TabLocation GetRelative(TabDirection direction)
        {
            switch (direction)
            {
                // X increases to the right and Y increases downward. Example: (2,3) moved Up gives
                // (2,2).
                case TabDirection.Right:
                    return new TabLocation(X + 1, Y);
                case TabDirection.Left:
                    // Nothing is clamped. For example, (0,0) moved Left gives (-1,0).
                    return new TabLocation(X - 1, Y);
                case TabDirection.Down:
                    return new TabLocation(X, Y + 1);
                case TabDirection.Up:
                    return new TabLocation(X, Y - 1);
                // Reset always returns the origin (0,0), whatever the current location.
                case TabDirection.Reset:
                    return new TabLocation(0, 0);
                case TabDirection.None:
                // None and any undefined enum value return an equal copy, never this same
                // instance.
                default:
                    return new TabLocation(X, Y);
            }
        }

        /// <summary>
        /// Display this tab location in human readable form
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Example: X = 2 and Y = -1 gives "(2,-1)".
            return "(" + X.ToString() + "," + Y.ToString() + ")" ;
        }
    }
}

/*
 * Declares tab movement directions and a contract for content that has a tab location and label.
 */
namespace ELTENOR.Library
{
    public enum TabDirection
    {
        None,
        Right,
        Left,
        Down,
        Up,
        Reset
    }

    public interface ITabContent
    {
        TabLocation TabLocation { get; }
        string TabLabel { get; }
    }
}

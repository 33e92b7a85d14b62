/*
 * Contract for items that report whether they are selected.
 */
namespace ELTENOR.Library
{
    public interface ISelectableItem
    {
        bool IsSelected { get; }
    }
}

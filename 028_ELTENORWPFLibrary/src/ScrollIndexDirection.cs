/*
 * Scroll axis choice: vertical, horizontal, or None for neither.
 */
using System.Windows;
using System.Windows.Controls;

namespace ELTENOR.WPFLibrary
{
    public enum ScrollIndexDirection { None, Vertical, Horizontal }

}

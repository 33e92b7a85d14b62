/*
 * Holds the context, payload and allowed DragDropEffects for a drag command; Context is fixed at
 * construction, while Data and AllowedEffects stay settable.
 */
using System.Windows;

namespace ELTENOR.WPFLibrary
{
  public class DragCommandParameter
  {
    public object Context { get; }
    public object Data { get; set; }
    public DragDropEffects AllowedEffects { get; set; }

    public DragCommandParameter(object context, object data, DragDropEffects allowedEffects)
    {
      Context = context;
      Data = data;
      AllowedEffects = allowedEffects;
    }
  }
}

/*
 * Bundles a drop's context, its WPF DragEventArgs and an AllowParent flag for a drop command;
 * Context and Args are fixed, while Effects and AllowParent can be reassigned after construction.
 */
using System.Windows;

namespace ELTENOR.WPFLibrary
{
  public class DropCommandParameter
  {
    public object Context { get; }

    public DragDropEffects Effects { get; set; }

    public DragEventArgs Args { get; }

    public bool AllowParent { get; set; }

    public DropCommandParameter(object context, DragDropEffects effects, DragEventArgs args, bool allowParent)
    {
      Context = context;
      Effects = effects;
      Args = args;
      AllowParent = allowParent;
    }
  }
}

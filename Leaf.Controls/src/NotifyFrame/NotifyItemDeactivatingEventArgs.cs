/*
 * Carries only a Cancel flag that handlers set to veto deactivation.
 */
using System;

namespace Leaf.Controls.NotifyFrame
{
 public class NotifyItemDeactivatingEventArgs : EventArgs
 {
  public bool Cancel;

  public NotifyItemDeactivatingEventArgs()
  {
  }
 }
}

/*
 * Describes a notify button by its name, image and tooltip, and relays its click to Click
 * subscribers through DoEvent. Disposing clears every field and drops all Click subscribers.
 */
using System;
using System.Drawing;

namespace Leaf.Controls.NotifyFrame
{
 public class ProxyNotifyButton : IDisposable
 {
  public string Name = string.Empty;
  public Image Image;
  public string ToolTip = string.Empty;
  
  public ProxyNotifyButton()
  {
  }

  public ProxyNotifyButton(string Name, Image Image, string ToolTip)
  {
   this.Name = Name;
   this.Image = Image;
   this.ToolTip = ToolTip;
  }

  ~ProxyNotifyButton()
  {
   Dispose(false);
  }
  
  public event EventHandler Click;

  internal void DoEvent(object sender, EventArgs args)
  {
   if (Click != null)
    Click(sender, args);
  }

  public void Dispose()
  {
   Dispose(true);
   GC.SuppressFinalize(this);
  }

  private void Dispose(bool disposing)
  {
   Name = null;
   // The image is disposed only through Dispose(); the finalizer path just drops the references.
   if (disposing && Image != null)
    Image.Dispose();
   ToolTip = null;
   Click = null;
  }
 }
}

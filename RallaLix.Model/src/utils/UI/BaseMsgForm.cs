/*
 * Base for message dialogs that grow to fit their text. ResizeTextControl measures each line of
 * the message in the label's font, picks a width between the label's current width and
 * maxWidthWindow, and estimates how many rows wrapping adds. It then passes the resulting size to
 * the subclass through NewSize. Subclasses supply Show and NewSize.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace RallaLix.Model.utils.UI
{
  public abstract class BaseMsgForm : Form, IBaseWindow
  {
    #region FIELDS

    protected const int maxWidthWindow = 650;

    protected DialogResultExt<object> dResult;
    #endregion

    #region METHODS PROTECTED

    protected abstract void NewSize(Size newSize);

    protected virtual void ResizeTextControl(string text, Control lblMessage)
    {
      string[] Text = GetSubString(text);
      Graphics g = lblMessage.CreateGraphics();
      Size newSize = new Size(0, 0);
      int linecount = Text.Length;
      int width;
      foreach (string str in Text)
      {
        SizeF size = g.MeasureString(str, lblMessage.Font);
        width = Convert.ToInt32(size.Width);
        if (newSize.Width < width)
          newSize.Width = width;
      }
      // The row height is the measured height of a single character.
      SizeF size1 = g.MeasureString("a", lblMessage.Font);
      newSize.Height = Convert.ToInt32(size1.Height);

      // The width never drops below the label's current width, and it is capped at 650 so that
      // longer lines wrap.
      if (newSize.Width <= lblMessage.Width)
        newSize.Width = lblMessage.Width;
      else if (newSize.Width > maxWidthWindow)
        newSize.Width = maxWidthWindow;

      int iterator = 0;
      int incrementalHeight = 0;
      foreach (string str in Text)
      {
        int width2 = Convert.ToInt32(g.MeasureString(str, lblMessage.Font).Width);
        if (width2 > newSize.Width)
        {
          iterator++;
          // Each line wider than the chosen width counts as the ceiling of width2 / width rows,
          // e.g. 1400 px at 650 gives 2.15, so 3 rows.
          double div = Convert.ToDouble(width2) / Convert.ToDouble(newSize.Width);
          if (div > Convert.ToDouble(Convert.ToInt32(div)))
            incrementalHeight += Convert.ToInt32(div) + 1;
          else
            incrementalHeight += Convert.ToInt32(div);
        }
      }
      // Lines that fit count once, and wrapped lines count by their row estimate, e.g. 4 lines
      // with one needing 3 rows give 4 - 1 + 3 = 6.
      linecount = linecount - iterator + incrementalHeight;
      newSize.Height = linecount * newSize.Height;

      if (newSize.Height <= lblMessage.Height)
        newSize.Height = lblMessage.Height;

      g.Dispose();
      ArrayClear(Text);

      NewSize(newSize);
    }

    protected virtual string[] GetSubString(string text)
    {
      char[] CharSeparators = "\n".ToCharArray();
      // Splits only on '\n', so the '\r' from CRLF text stays on each line and is measured with
      // it.
      string[] Text = text.Split(CharSeparators);
      return Text;
    }

    protected virtual void ArrayClear(string[] Text)
    {
      for (int i = 0; Text.Length != i; i++)
      {
        Text[i] = null;
      }
      // This only clears the local parameter; the caller's reference is unchanged.
      Text = null;
    }
    #endregion

    #region IBaseWindow Members
    public abstract IDialogResultExt Show(IWin32Window oWner, TypeIcon iCon, params object[] Data);

    public virtual event EventHandler SafetyWindowEvent;

    #endregion
  }
}

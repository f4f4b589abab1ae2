/*
 * Pairs a WinForms DialogResult with an extra result of type R and lets the pair be compared
 * directly with a DialogResult value.
 */
using System;
using System.Windows.Forms;


namespace RallaLix.Model.utils.UI
{
  public class DialogResultExt<R> : IDialogResultExt
  {
    #region FIELDS
    protected DialogResult dialogResult;

    protected R extendedResult;
    #endregion

    #region CONSTRUCTORS

    /// <summary>
    /// Default constructor
    /// </summary>
    public DialogResultExt()
    {
      // ExtendedResult keeps default(R) here.
      dialogResult = DialogResult.None;
    }

    public DialogResultExt(DialogResult DialogResult, R ExtendedResult)
    {
      dialogResult = DialogResult;
      extendedResult = ExtendedResult;
    }
    #endregion

    #region PROPERTIES
    public DialogResult DialogResult
    {
      get
      {
        return dialogResult;
      }

      set
      {
        dialogResult = value;
      }
    }

    public R ExtendedResult
    {
      get
      {
        return extendedResult;
      }

      set
      {
        extendedResult = value;
      }
    }
    #endregion

    #region Operators
    public static bool operator ==(DialogResultExt<R> st1, DialogResult st2)
    {
      // DialogResult is an enum, so the boxed st2 is never null; only a null st1 gives false,
      // which makes null != DialogResult.OK true.
      if (((Object)st1 == null) || ((Object)st2 == null))
      {
        return false;
      }
      return st1.DialogResult == st2;
    }

    public static bool operator !=(DialogResultExt<R> st1, DialogResult st2)
    {
      return !(st1 == st2);
    }
    #endregion
  }
}

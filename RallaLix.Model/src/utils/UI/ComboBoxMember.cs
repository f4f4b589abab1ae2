/*
 * Pairs a display name with a value and an optional tag for combo box items. All three are
 * read-only after construction, and Dispose clears them, leaving the name empty and the value and
 * tag null.
 */
using System;

namespace RallaLix.Model.utils.UI
{
  public class ComboBoxMember : IDisposable
  {
    #region FIELDS

    private string Name_;

    private object Value_;

    private object Tag_;
    #endregion

    #region CONSTRUCTORS

    public ComboBoxMember(string displayMember, object valueMember)
    {
      // Tag stays null with this constructor.
      Name_ = displayMember;
      Value_ = valueMember;
    }

    public ComboBoxMember(string displayMember, object valueMember, object tag)
    {
      Name_ = displayMember;
      Value_ = valueMember;
      Tag_ = tag;
    }
    #endregion

    #region PROPERTIES

    public string Name
    {
      get
      {
        return Name_;
      }
    }

    public object Value
    {
      get
      {
        return Value_;
      }
    }

    public object Tag
    {
      get
      {
        return Tag_;
      }
    }
    #endregion
    #region IDisposable Members
    public void Dispose()
    {
      Name_ = string.Empty;
      Value_ = null;
      Tag_ = null;
    }
    #endregion
  }
}

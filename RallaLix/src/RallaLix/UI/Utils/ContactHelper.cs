/*
 * Holds a fixed copy of one contact's identity (user name, alias, first and last name, email) for
 * one network, together with a status, an invite status, a visibility flag and a changeable member
 * state. Every constructor chains down to the seven-argument one, which sets the text fields and
 * state. The other constructors add the visibility flag, or take the status values from a model
 * contact or a service contact. Only CurrentState can change after construction. GetFriendlyName
 * picks the display name from the stored fields.
 */
using System;


using RallaLix.Model;
using RallaLix.Model.utils;
using RallaLix.Model.Collection;


using ObdaRa.Utils;

namespace RallaLix.UI.Utils
{
    public class ContactHelper
    {
        #region Fields

        private StateMember stMember_;

        private Int32 status_;
        private Int32 invstatus_;

        private String username_ = String.Empty;
        private String alias_ = String.Empty;

        private String fname_ = String.Empty;
        private String lname_ = String.Empty;
        private String email_ = String.Empty;

        /// <summary>
        /// Comes from the caller and not from the source contact, so the copy constructor can bind
        /// the same person to a different network.
        /// </summary>
        private String netID_ = String.Empty;

        /// <summary>
        /// Stays true unless a constructor with a visible argument is used.
        /// </summary>
        private Boolean visible_ = true;

        #endregion

        #region Constractors

        /// <summary>
        /// Each other constructor reaches this one first, so when only this one runs, Status and
        /// InviteStatus stay 0 and Visible stays true.
        /// </summary>
        public ContactHelper(String username, String uAlias, String fname, String lname, String email, String NetworkID, StateMember CurrentState)
        {
            this.username_ = username;
            this.alias_ = uAlias;
            this.fname_ = fname;
            this.lname_ = lname;
            this.email_ = email;
            this.netID_ = NetworkID;
            this.stMember_ = CurrentState;
        }

        /// <summary>
        /// Runs after the chained constructor, so the passed value replaces the default true.
        /// </summary>
        public ContactHelper(String username, String uAlias, String fname, String lname, String email, String NetworkID, StateMember CurrentState, Boolean visible)
            : this(username, uAlias, fname, lname, email, NetworkID, CurrentState)
        {
            this.visible_ = visible;
        }

        /// <summary>
        /// Only this constructor, and the one chained to it, carries both Status and InviteStatus
        /// from the contact.
        /// </summary>
        public ContactHelper(IContactBase contact, String NetworkID, StateMember CurrentState)
            : this(contact.UserID, contact.Alias, contact.FirstName, contact.LastName, contact.Email, NetworkID, CurrentState)
        {
            this.status_ = contact.Status;
            this.invstatus_ = contact.InviteStatus;
        }

        public ContactHelper(IContactBase contact, String NetworkID, StateMember CurrentState, Boolean visible)
            : this(contact, NetworkID, CurrentState)
        {
            this.visible_ = visible;
        }

        /// <summary>
        /// For service contacts, userStatus goes into the invite status. Status stays 0.
        /// </summary>
        public ContactHelper(RallaLix.VellaVel.Contact contact, String NetworkID, StateMember CurrentState)
            : this(contact.username, contact.alias, contact.fname, contact.lname, contact.email, NetworkID, CurrentState)
        {
            // Convert.ToInt32 throws if userStatus cannot be converted to an Int32, and then no
            // object is built.
            this.invstatus_ = Convert.ToInt32(contact.userStatus);
        }

        public ContactHelper(RallaLix.VellaVel.Contact contact, String NetworkID, StateMember CurrentState, Boolean visible)
            : this(contact, NetworkID, CurrentState)
        {
            this.visible_ = visible;
        }

        /// <summary>
        /// Copies only the text fields. Status and invite status become 0, and Visible goes back to
        /// true.
        /// </summary>
        public ContactHelper(ContactHelper contact, String NetworkID, StateMember CurrentState)
            : this(contact.UserName, contact.Alias, contact.FName, contact.LName, contact.Email, NetworkID, CurrentState)
        {
        }

        #endregion

        #region Properties

        public Int32 Status
        {
            get { return this.status_; }
        }

        public Int32 InviteStatus
        {
            get { return this.invstatus_; }
        }

        public String UserName
        {
            get { return this.username_; }
        }

        public String Alias
        {
            get { return this.alias_; }
        }

        public String LName
        {
            get { return this.lname_; }
        }

        public String Email
        {
            get { return this.email_; }
        }

        public String FName
        {
            get { return this.fname_; }
        }

        public String NetworkID
        {
            get { return this.netID_; }
        }

        /// <summary>
        /// The only settable property, so a holder can move a contact between states while its
        /// identity stays fixed.
        /// </summary>
        public StateMember CurrentState
        {
            get { return this.stMember_; }
            set
            {
                if (this.stMember_ != value)
                    this.stMember_ = value;
            }
        }

        public Boolean Visible
        {
            get { return this.visible_; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows "First Last" only when both names are non-empty. Otherwise it shows the alias, or
        /// the username if there is no alias, passed through TruncateUserID.
        /// </summary>
        public String GetFriendlyName()
        {
            // For example, fname "Ann" and lname "Lee" give "Ann Lee". fname "Ann" with an empty
            // lname and alias "annie" gives TruncateUserID("annie"). If both fname and lname are
            // empty and there is no alias, the result is TruncateUserID(username).
            if (StringUtils.IsEmpty(fname_) || StringUtils.IsEmpty(lname_))
            {
                if (StringUtils.IsEmpty(alias_))
                {
                    return StringUtils.TruncateUserID(username_);
                }
                else
                {
                    return StringUtils.TruncateUserID(alias_);
                }
            }
            else
            {
                // The full name is not passed through TruncateUserID, so it is returned at
                // whatever length the two names have.
                return String.Format("{0} {1}", fname_, lname_);
            }
        }

        #endregion

    }
}

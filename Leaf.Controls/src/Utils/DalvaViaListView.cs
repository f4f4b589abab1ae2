/*
 * A ListView that raises its own events when Ctrl+A or Ctrl+C is released. OnKeyUp runs the base
 * handling first and then checks the key combination. The list itself selects and copies nothing;
 * subscribers decide what happens. The components container is created in InitializeComponent and
 * released in Dispose.
 */
using System;
using System.Windows.Forms;

namespace Leaf.Controls.Windows.Forms
{
    public class DalvaViaListView : ListView
    {
        public DalvaViaListView()
        {
            InitializeComponent();
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            // KeyData must equal exactly Ctrl plus the letter, so combinations that also hold
            // Shift or Alt raise neither event.
            if(e.Control && e.KeyData == (Keys.A | Keys.Control))
            {
                // When no handler is attached, the key release passes without effect.
                if(this.CtrlAKeyUp != null)
                {
                    this.CtrlAKeyUp(this, e);
                    return;
                }
            }
            else if(e.Control && e.KeyData == (Keys.C | Keys.Control))
            {
                if(this.CtrlCKeyUp != null)
                {
                    this.CtrlCKeyUp(this, e);
                }
            }
        }

        public event EventHandler<KeyEventArgs> CtrlAKeyUp;
        public event EventHandler<KeyEventArgs> CtrlCKeyUp;

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on an explicit Dispose, not when called from a
            // finalizer (disposing is false).
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}

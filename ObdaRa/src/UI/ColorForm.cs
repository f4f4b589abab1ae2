/*
 * Centers a Windows Forms color dialog over its owner window. The constructor keeps the owner
 * handle, and the hook, on the first message with code 3, calls CentrWindow. CentrWindow moves the
 * dialog's center onto the owner's center, then clamps it inside the bounding box of every
 * screen's working area.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RallaLix.Model.utils;

namespace ObdaRa.UI
{
	public class ColorForm : ColorDialog
	{
		/// <summary>
		/// Cleared after the first centering, so each instance centers once and later messages only
		/// reach the base hook.
		/// </summary>
		private bool isInitDlg = true;
		private IntPtr hOwner = IntPtr.Zero;
		public ColorForm( Form owner ) : base()
		{
			hOwner = owner.Handle;
		}
		[System.Security.Permissions.PermissionSetAttribute( System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust" )]
		protected override IntPtr HookProc( IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam )
		{
			if ( msg == 3 && isInitDlg ) 
			{
				CentrWindow( hWnd );
				isInitDlg = false;
			}
			return base.HookProc( hWnd, msg, wParam, lParam );
		}

		private void CentrWindow( IntPtr hWndChilde )
		{
			Rectangle R;
			RECT _normal = new RECT();
			Win32API.GetWindowRect( hWndChilde, ref _normal );
			RECT _d = new RECT();
			Win32API.GetWindowRect( hOwner, ref _d );
			Rectangle _true = TrueScreenRect();
			// A zero-width owner rectangle becomes a point at half the primary working area's
			// width, so the dialog centers there horizontally.
			if ( _d.right == _d.left )
			{
				Rectangle wa = Screen.PrimaryScreen.WorkingArea;
				_d.right = _d.left = wa.Width / 2;
			}
			if ( _d.bottom == _d.top )
			{
				_d.bottom = _d.top = Screen.PrimaryScreen.WorkingArea.Height / 2;
			}
			// The shift is the child's center minus the owner's center: a child at 100..300 with
			// an owner at 0..1000 gives (400-1000)/2 = -300, which moves the child to 400..600.
			int shiftx = (
				_normal.left + _normal.right -
				( _d.left + _d.right )
			) / 2;
			int shifty = (
				_normal.top + _normal.bottom -
				( _d.top + _d.bottom )
			) / 2;
			R = new Rectangle(
				_normal.left - shiftx,
				_normal.top - shifty,
				_normal.right - _normal.left,
				_normal.bottom - _normal.top
			);
			// Right and bottom are clamped before left and top, so a dialog larger than the box
			// ends up aligned to its left and top edges.
			if ( R.Right > _true.Right )
				R.Offset( _true.Right - R.Right, 0 );
			if ( R.Bottom > _true.Bottom )
				R.Offset( 0, _true.Bottom - R.Bottom );
			if ( R.Left < _true.Left )
				R.Offset( _true.Left - R.Left, 0 );
			if ( R.Top < _true.Top )
				R.Offset( 0, _true.Top - R.Top );
			Win32API.MoveWindow( hWndChilde, R.Left, R.Top, R.Width, R.Height, 1 );
		}
		private Rectangle TrueScreenRect()
		{
			// Any gaps between monitors fall inside this union box.
			Rectangle primaryScreen = Screen.PrimaryScreen.WorkingArea;
			int minLeft = primaryScreen.Left, minTop = primaryScreen.Top;
			int maxRight = primaryScreen.Right, maxBottom = primaryScreen.Bottom;
			foreach ( Screen s in Screen.AllScreens )
			{
				minLeft = Math.Min( minLeft, s.WorkingArea.Left );
				maxRight = Math.Max( maxRight, s.WorkingArea.Right );
				minTop = Math.Min( minTop, s.WorkingArea.Top );
				maxBottom = Math.Max( maxBottom, s.WorkingArea.Bottom );
			}
			return new Rectangle( minLeft, minTop, maxRight - minLeft, maxBottom - minTop );
		}
	}
}

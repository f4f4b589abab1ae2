/*
 * Picks a start point and slide direction for a notification window from the taskbar's docked
 * edge. A TaskBar is built in the constructor, and GetStartUpCoordinate reads a copy of its
 * APPBARDATA to choose a case.
 */
using System;
using System.Drawing;

namespace Leaf.Controls.Utils
{
    public class NotifyWndPosition : IDisposable
    {
        protected TaskBar taskBar;

        public NotifyWndPosition()
        {
            taskBar = new TaskBar();
        }

        ~NotifyWndPosition()
        {
            Dispose();
        }

        public void Dispose()
        {
            taskBar.Dispose();
        }

        /// <summary>
        /// Each edge maps to the opposite slide direction, so a bottom taskbar gives Up and a left
        /// one gives Right. If uEdge matches no case, the Position keeps Location (0,0) and the
        /// default direction Down.
        /// </summary>
        public Position GetStartUpCoordinate()
        {
            // Data returns a copy of the struct, so later changes inside TaskBar do not affect
            // this snapshot.
            TaskBar.APPBARDATA hook = taskBar.Data;
            Position pos = new Position();
            switch (hook.uEdge)
            {
                case TaskBar.ABEdge.ABE_BOTTOM:
                    pos.AnimationDirection = FormAnimator.AnimationDirection.Up;
                    pos.Location = GetBottomCoordinate(hook);
                    return pos;
                case TaskBar.ABEdge.ABE_TOP:
                    pos.AnimationDirection = FormAnimator.AnimationDirection.Down;
                    pos.Location = GetTopCoordinate(hook);
                    return pos;
                case TaskBar.ABEdge.ABE_LEFT:
                    pos.AnimationDirection = FormAnimator.AnimationDirection.Right;
                    pos.Location = GetLeftCoordinate(hook);
                    return pos;
                case TaskBar.ABEdge.ABE_RIGHT:
                    pos.AnimationDirection = FormAnimator.AnimationDirection.Left;
                    pos.Location = GetRightCoordinate(hook);
                    return pos;
            }
            return pos;
        }

        private Point GetRightCoordinate(TaskBar.APPBARDATA bardata)
        {
            return new Point()
            {                
                X = bardata.rc.bottom,
                Y = (bardata.rc.right - (bardata.rc.right - bardata.rc.left))
            };
        }

        private Point GetLeftCoordinate(TaskBar.APPBARDATA bardata)
        {
            return new Point()
            {               
                X = bardata.rc.bottom,
                Y = bardata.rc.right
            };
        }

        private Point GetBottomCoordinate(TaskBar.APPBARDATA bardata)
        {
            return new Point()
            {
                X = bardata.rc.top,
                Y = bardata.rc.right
            };
        }

        private Point GetTopCoordinate(TaskBar.APPBARDATA bardata)
        {
            return new Point()
            {
                X = bardata.rc.bottom,
                Y = bardata.rc.right                
            };
        }

        /// <summary>
        /// Mutable result holder. Location is the start point; AnimationDirection defaults to Down,
        /// which matches the fallback in GetStartUpCoordinate.
        /// </summary>
        public class Position
        {
            public Point Location;
            public FormAnimator.AnimationDirection AnimationDirection = FormAnimator.AnimationDirection.Down;

            public Position() { }
        }
    }
}

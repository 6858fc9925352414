using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace IAStorIcon
{
    /// <summary>
    /// Shows one balloon at a time and queues the rest; all state is guarded by a lock on mQueue.
    /// </summary>
    public class BalloonQueue
    { 
        NotifyIcon mIcon;
        BalloonInfo mCurrentDisplayInfo;

        Queue<BalloonInfo> mQueue = new Queue<BalloonInfo>();
        /// <summary>
        /// Holds the time the current balloon should have expired, not the time it was shown.
        /// </summary>
        DateTime mLastMessage = DateTime.Now;
        /// <summary>Set while a balloon is being shown; showing one closes the one before it.</summary>
        bool mDisplaying;

        public BalloonQueue(NotifyIcon icon)
        {
            mIcon = icon;
            mIcon.BalloonTipClosed += new EventHandler(mIcon_BalloonTipClosed);
            // Clicking a balloon counts as closing it and moves the queue along.
            mIcon.BalloonTipClicked += new EventHandler(mIcon_BalloonTipClosed);
            // Value in milliseconds, passed to ShowBalloonTip and used for the expiry time.
            this.DisplayTime = 9000; // 9 seconds is the maximum display time.
        }

        private BalloonQueue() { }

        public int DisplayTime
        {
            get;
            set;
        }

        void mIcon_BalloonTipClosed(object sender, EventArgs e)
        {
            lock (mQueue)
            {
                if (mDisplaying)
                {
                    // the close of the balloon that the new one replaces
                    return;
                }
                if (mQueue.Count > 0)
                {
                    displayBalloon(mQueue.Dequeue());
                }
                else
                {
                    // Clearing the current info lets the next Post display at once instead of
                    // queuing.
                    mCurrentDisplayInfo = null;
                }
            }
        }

        public void Post(BalloonInfo info)
        {
            lock (mQueue)
            {
                if (mCurrentDisplayInfo == null)
                {
                    displayBalloon(info);
                }
                else
                {
                    mQueue.Enqueue(info);
                    // Guards against a missing closed event: once the expiry time has passed, the
                    // next queued balloon is shown right away.
                    if (mLastMessage < DateTime.Now)
                    {
                        // the current balloon has outlived its display time without a
                        // closed event, so show the next one
                        displayBalloon(mQueue.Dequeue());
                    }
                }
            }
        }

        private void displayBalloon(BalloonInfo info)
        {
            this.mCurrentDisplayInfo = info;
            mDisplaying = true;
            mIcon.ShowBalloonTip(DisplayTime, info.Title, info.Description, info.Icon);
            mDisplaying = false;
            // For example, shown at 10:00:00 with 9000 ms, it counts as expired after 10:00:09.
            mLastMessage = DateTime.Now.AddMilliseconds(DisplayTime);
        }

        public void Flush()
        {
            lock ( mQueue )
            {
                mQueue.Clear();
            }
        }
    }
}

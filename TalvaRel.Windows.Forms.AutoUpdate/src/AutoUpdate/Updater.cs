using System;
using System.ComponentModel;

namespace TalvaRel.AutoUpdate
{
    /// <summary>
    /// Base of the updaters: finds out whether a newer version exists, downloads it and starts its
    /// installation, reporting each stage and the download percentage through ProgressChanged.
    /// </summary>
    public abstract class Updater
    {
        #region Inclusions

        /// <summary>
        /// The stages of an update; the same names as TalvaRel.Net.WebFileInfo.Actions, whose
        /// download progress is passed on.
        /// </summary>
        public enum Actions { Connecting, Enquiring, Verifying, Verified, Downloading, Copying, Saving, Completed, Cancelled }

        public delegate void ProgressChangedEventHandler(object sender, ProgressChangedEventArgs e);

        public class ProgressChangedEventArgs : EventArgs
        {
            private Actions action;
            private int progress;

            public ProgressChangedEventArgs(Actions action, int progress)
            {
                this.action = action;
                this.progress = progress;
            }

            public Actions Action { get { return action; } }

            /// <summary>
            /// Percentage, 0 to 100.
            /// </summary>
            public int Progress { get { return progress; } }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the installed and the remote version again.
        /// </summary>
        public abstract void Refresh();

        /// <summary>
        /// Downloads the update to the local folder.
        /// </summary>
        public abstract void DownloadUpdate();

        /// <summary>
        /// Starts the installation of the downloaded update.
        /// </summary>
        public abstract void PerformUpdate();

        #endregion

        #region Events

        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Calls each handler on its owner's thread when the target is an ISynchronizeInvoke.
        /// Handler exceptions are swallowed so one subscriber cannot stop an update.
        /// </summary>
        protected virtual void OnProgressChanged(ProgressChangedEventArgs e)
        {
            ProgressChangedEventHandler handler = ProgressChanged;
            if (handler != null)
            {
                foreach (ProgressChangedEventHandler item in handler.GetInvocationList())
                {
                    ISynchronizeInvoke synchronizeInvoke = item.Target as ISynchronizeInvoke;
                    try
                    {
                        if (synchronizeInvoke != null && synchronizeInvoke.InvokeRequired)
                            synchronizeInvoke.Invoke(item, new object[] { this, e });
                        else
                            item.Invoke(this, e);
                    }
                    catch { }
                }
            }
        }

        #endregion
    }
}

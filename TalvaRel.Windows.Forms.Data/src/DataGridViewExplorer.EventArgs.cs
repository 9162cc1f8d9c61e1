namespace TalvaRel.Windows.Forms.Data
{
    using System;

    public partial class DataGridViewExplorer
    {
        #region Enums
        /// <summary>
        /// The kind of command the explorer holds. None: no command text; Text: a command text
        /// that runs against the database. Assigned is the kind CommandControl keeps off its
        /// execute button; nothing in this control produces it.
        /// </summary>
        public enum CommandTypes
        {
            None,
            Text,
            Assigned
        }

        /// <summary>
        /// The kinds of entries EventOccurred reports, in the order a run raises them: a time
        /// stamp, the command, then provider messages and results.
        /// </summary>
        public enum EventTypes
        {
            Command,
            Message,
            Result,
            TimeStamp
        }
        #endregion

        #region Event Delegates
        public delegate void ExecutionStartedEventHandler(object sender, ExecutionStartedEventArgs e);
        public delegate void EventOccurredEventHandler(object sender, EventOccurredEventArgs e);
        public delegate void ErrorOccurredEventHandler(object sender, ErrorOccurredEventArgs e);
        public delegate void ExecutionCompletedEventHandler(object sender, ExecutionCompletedEventArgs e);
        #endregion

        #region Event Args
        public class ExecutionStartedEventArgs : EventArgs
        {
        }

        public class EventOccurredEventArgs : EventArgs
        {
            public EventOccurredEventArgs(EventTypes eventType, string message)
            {
                this.EventType = eventType;
                this.Message = message;
            }

            public EventTypes EventType { get; private set; }
            public string Message { get; private set; }
        }

        public class ErrorOccurredEventArgs : EventArgs
        {
            public ErrorOccurredEventArgs(Exception exception)
            {
                this.Exception = exception;
            }

            public Exception Exception { get; private set; }
        }

        public class ExecutionCompletedEventArgs : EventArgs
        {
            public ExecutionCompletedEventArgs(ResultSet resultSet)
            {
                this.ResultSet = resultSet;
            }

            public ResultSet ResultSet { get; private set; }
        }

        /// <summary>
        /// Counts of one run: the result tables shown, and the columns and rows of all of them.
        /// </summary>
        public class ResultSet
        {
            public int Tables { get; internal set; }
            public int Columns { get; internal set; }
            public int Rows { get; internal set; }
        }
        #endregion
    }
}

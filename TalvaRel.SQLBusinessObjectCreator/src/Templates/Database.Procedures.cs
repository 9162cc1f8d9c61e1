/*
 * Wraps one Command built from the connection string in the configuration file. Its protected
 * helpers raise Executing before a procedure call and Executed after it, each with the procedure
 * name and start time.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace Database
{
    /// <summary>
    /// The database's procedures as methods.
    /// </summary>
    internal partial class Procedures : IDisposable
    {
        private Command command;

        /// <summary>
        /// The Command builds its own Connection, so the connection's lifetime ends when this
        /// object is disposed.
        /// </summary>
        public Procedures() { this.command = new Command(); }

        /// <summary>
        /// Raised before a procedure runs.
        /// </summary>
        public event ExecutionEventHandler Executing;

        /// <summary>
        /// Raised after a procedure ran.
        /// </summary>
        public event ExecutionEventHandler Executed;

        protected void OnExecuting(string procedureName, DateTime startedAt)
        {
            // A local copy of the delegate guards against a subscriber leaving between the null
            // test and the invocation.
            ExecutionEventHandler handler = this.Executing;
            if (handler != null)
                handler(this, procedureName, startedAt);
        }

        protected void OnExecuted(string procedureName, DateTime startedAt)
        {
            ExecutionEventHandler handler = this.Executed;
            if (handler != null)
                handler(this, procedureName, startedAt);
        }

//Public Methods

        public void Dispose()
        {
            if (this.command != null)
            {
                // The Command disposes the Connection it created. Clearing the field turns a
                // second Dispose into a no-op.
                this.command.Dispose();
                this.command = null;
            }
        }
    }
}

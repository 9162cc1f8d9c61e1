/*
 * Keeps one Command on the connection string from the configuration file. It offers protected
 * helpers that raise Executing and Executed with the function name and start time. Dispose
 * releases that Command.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace Database
{
    /// <summary>
    /// The database's functions as methods.
    /// </summary>
    internal partial class Functions : IDisposable
    {
        private Command command;

        /// <summary>
        /// The Command creates and owns its Connection, so disposing this object also disposes the
        /// connection.
        /// </summary>
        public Functions() { this.command = new Command(); }

        /// <summary>
        /// Raised before a function runs.
        /// </summary>
        public event ExecutionEventHandler Executing;

        /// <summary>
        /// Raised after a function ran.
        /// </summary>
        public event ExecutionEventHandler Executed;

        protected void OnExecuting(string functionName, DateTime startedAt)
        {
            // The handler is copied to a local first, so a handler removed after the null check
            // cannot cause a null call.
            ExecutionEventHandler handler = this.Executing;
            if (handler != null)
                handler(this, functionName, startedAt);
        }

        protected void OnExecuted(string functionName, DateTime startedAt)
        {
            ExecutionEventHandler handler = this.Executed;
            if (handler != null)
                handler(this, functionName, startedAt);
        }

//Public Methods

        public void Dispose()
        {
            if (this.command != null)
            {
                // Disposing the owned Command closes the connection it created. Nulling the field
                // makes repeated Dispose calls do nothing.
                this.command.Dispose();
                this.command = null;
            }
        }
    }
}

/*
 * Sorts message texts from derived helpers into errors, warnings or plain events by matching them
 * against sample lists without regard to case. Errors and warnings are also kept in lists that
 * only ever grow, and the Aggregated properties join those lists. The EventOccured event is raised
 * for every message. Derived helpers fill the sample arrays before they report messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalvaRel.SQLBusinessObjectCreator.Helpers
{
    public abstract class HelperBase : IDisposable
    {
        #region Properties

        internal string[] errorMessageSamples;
        internal string[] warningMessageSamples;

        /// <summary>
        /// Entries are separated by a blank line, and the result is an empty string while nothing
        /// has been recorded.
        /// </summary>
        public string ErrorMessagesAggregated => string.Join(Environment.NewLine + Environment.NewLine, errorMessages);

        public string WarningMessagesAggregated => string.Join(Environment.NewLine + Environment.NewLine, warningMessages);

        #endregion

        #region Data

        internal readonly List<string> errorMessages = new List<string>();
        internal readonly List<string> warningMessages = new List<string>();

        #endregion

        #region Events

        public event EventOccuredEventHandler EventOccured;

        #endregion

        #region Methods

        protected void OnEventOccured(string text)
        {
            var type = EventType.Info;
            string text_lowerCase = text.ToLower();

            // When neither list is set, the type stays Info. When a list is set but nothing
            // matches, the type is None. Error is checked first, so with errors {"fail"} and
            // warnings {"warn"}, the text "Warn: FAILED" becomes Error.
            if (errorMessageSamples != null && warningMessageSamples != null)
                type = errorMessageSamples.Any(s => text_lowerCase.Contains(s.ToLower())) ? EventType.Error : warningMessageSamples.Any(s => text_lowerCase.Contains(s.ToLower())) ? EventType.Warning : EventType.None;
            else if (errorMessageSamples != null)
                type = errorMessageSamples.Any(s => text_lowerCase.Contains(s.ToLower())) ? EventType.Error : EventType.None;
            else if (warningMessageSamples != null)
                type = warningMessageSamples.Any(s => text_lowerCase.Contains(s.ToLower())) ? EventType.Warning : EventType.None;

            OnEventOccured(text, type);
        }

        protected void OnEventOccured(string text, EventType type)
        {
            // The text is stored before the event fires, so handlers already see it in the
            // aggregated properties.
            if (type == EventType.Error)
                this.errorMessages.Add(text);
            else if (type == EventType.Warning)
                this.warningMessages.Add(text);

            EventOccured?.Invoke(this, new EventOccuredEventArgs(text, type));
        }

        /// <summary>
        /// Releases nothing here; derived helpers override this to free their own resources.
        /// </summary>
        public virtual void Dispose() { }

        #endregion
    }
}

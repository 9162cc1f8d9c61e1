using System;
using System.Windows.Forms;

namespace TalvaRel.Windows.Forms.Data.Commander
{
    /// <summary>
    /// Dialog asking when the command text is first executed, how many times, and how many
    /// seconds apart. The chosen values are kept in fields when the dialog closes with OK, so they
    /// can still be read after the form is disposed.
    /// </summary>
    public partial class TimedExecutionForm : System.Windows.Forms.Form, ITimedExecution
    {
        #region Private Fields
        private DateTime dateTimeToExcute = DateTime.Now;
        private int repeats = 1;
        private int interval = 1000;
        #endregion

        #region Properties
        public DateTime DateTimeToExcute
        {
            get { return this.dateTimeToExcute; }
        }
        public int Repeats
        {
            get { return this.repeats; }
        }
        public int Interval
        {
            get { return this.interval; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// A previous schedule, if any, prefills the fields; a start time that has already passed
        /// is moved to now.
        /// </summary>
        public TimedExecutionForm(ITimedExecution timedExecution)
        {
            this.InitializeComponent();

            if (timedExecution != null)
            {
                this.dateTimeToExcute = timedExecution.DateTimeToExcute > DateTime.Now ? timedExecution.DateTimeToExcute : DateTime.Now;
                this.repeats = Math.Max(1, timedExecution.Repeats);
                this.interval = Math.Max(1, timedExecution.Interval);
            }

            this.dateTimePickerDate.Value = this.dateTimeToExcute.Date;
            this.dateTimePickerTime.Value = this.dateTimeToExcute;
            this.numericUpDownRepeats.Value = Math.Min(this.numericUpDownRepeats.Maximum, this.repeats);
            this.numericUpDownInterval.Value = Math.Min(this.numericUpDownInterval.Maximum, Math.Max(this.numericUpDownInterval.Minimum, (decimal)this.interval / 1000));
        }
        #endregion

        #region Event Handlers
        private void buttonOk_Click(object sender, EventArgs e)
        {
            // The date comes from the date picker and the time of day from the time picker,
            // to the second.
            DateTime time = this.dateTimePickerTime.Value;
            this.dateTimeToExcute = this.dateTimePickerDate.Value.Date.Add(new TimeSpan(time.Hour, time.Minute, time.Second));
            this.repeats = (int)this.numericUpDownRepeats.Value;
            this.interval = Math.Max(1, (int)(this.numericUpDownInterval.Value * 1000));

            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
        #endregion
    }
}

/*
 * Edits three code-generation settings of a Database. The constructor copies their current values
 * into the controls, and the DataCommitting handler writes them back. If writing fails, the
 * handler shows the error and cancels the commit.
 */
using System;
using System.Windows.Forms;
using TalvaRel.SQLBusinessObjectCreator.Data;

namespace TalvaRel.SQLBusinessObjectCreator
{
    public partial class OptionsForm : TalvaRel.Windows.Forms.FormDialog
    {
        #region Data

        Database database;

        #endregion

        #region Constructors

        public OptionsForm(Database database)
        {
            InitializeComponent();

            {
                this.database = database;
                checkBoxUseNullableTypes.Checked = database.UseNullableTypes;
                comboBoxAccessModifier.DisplayMember = "Enum";
                comboBoxAccessModifier.ValueMember = "Enum";
                // Each bound item is later cast to AccessModifier, so the list must hold values of
                // that enum.
                comboBoxAccessModifier.DataSource = Enums.ToEnumList(typeof(AccessModifier));

                // Selects the item equal to the database's current value. If no item matches, the
                // selection set by data binding stays.
                for (int i = 0; i < comboBoxAccessModifier.Items.Count; i++)
                {
                    if ((AccessModifier)comboBoxAccessModifier.Items[i] == database.AccessModifier)
                    {
                        comboBoxAccessModifier.SelectedIndex = i;
                        break;
                    }
                }

                connectionStringNameTextBox.Text = this.database.ConnectionStringName;
            }
        }

        #endregion

        #region Event Handlers

        void OptionsForm_DataCommitting(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // The setters run in this order, so an exception in a later one leaves the earlier
                // ones already applied.
                database.UseNullableTypes = checkBoxUseNullableTypes.Checked;
                database.AccessModifier = (AccessModifier)comboBoxAccessModifier.SelectedItem;
                database.ConnectionStringName = connectionStringNameTextBox.Text;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Cancelling tells the dialog that the entered data was not committed.
                e.Cancel = true;
            }
        }

        #endregion
    }
}

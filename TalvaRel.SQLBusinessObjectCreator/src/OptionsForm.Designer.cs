namespace TalvaRel.SQLBusinessObjectCreator
{
    partial class OptionsForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsForm));
            this.checkBoxUseNullableTypes = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxAccessModifier = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.connectionStringNameTextBox = new System.Windows.Forms.TextBox();
            this.panelContent.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelContent
            // 
            this.panelContent.Controls.Add(this.connectionStringNameTextBox);
            this.panelContent.Controls.Add(this.label2);
            this.panelContent.Controls.Add(this.checkBoxUseNullableTypes);
            this.panelContent.Controls.Add(this.comboBoxAccessModifier);
            this.panelContent.Controls.Add(this.label1);
            this.panelContent.Location = new System.Drawing.Point(6, 6);
            this.panelContent.Size = new System.Drawing.Size(319, 132);
            this.panelContent.Controls.SetChildIndex(this.label1, 0);
            this.panelContent.Controls.SetChildIndex(this.comboBoxAccessModifier, 0);
            this.panelContent.Controls.SetChildIndex(this.checkBoxUseNullableTypes, 0);
            this.panelContent.Controls.SetChildIndex(this.label2, 0);
            this.panelContent.Controls.SetChildIndex(this.connectionStringNameTextBox, 0);
            // 
            // checkBoxUseNullableTypes
            // 
            this.checkBoxUseNullableTypes.AutoSize = true;
            this.checkBoxUseNullableTypes.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.checkBoxUseNullableTypes.Location = new System.Drawing.Point(38, 44);
            this.checkBoxUseNullableTypes.Name = "checkBoxUseNullableTypes";
            this.checkBoxUseNullableTypes.Size = new System.Drawing.Size(115, 17);
            this.checkBoxUseNullableTypes.TabIndex = 0;
            this.checkBoxUseNullableTypes.Text = "Use NullableTypes";
            this.checkBoxUseNullableTypes.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(48, 74);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(82, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Access Modifier";
            // 
            // comboBoxAccessModifier
            // 
            this.comboBoxAccessModifier.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAccessModifier.FormattingEnabled = true;
            this.comboBoxAccessModifier.Location = new System.Drawing.Point(141, 70);
            this.comboBoxAccessModifier.Name = "comboBoxAccessModifier";
            this.comboBoxAccessModifier.Size = new System.Drawing.Size(163, 21);
            this.comboBoxAccessModifier.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(17, 100);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(118, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Connection string name";
            // 
            // connectionStringNameTextBox
            // 
            this.connectionStringNameTextBox.Location = new System.Drawing.Point(141, 97);
            this.connectionStringNameTextBox.Name = "connectionStringNameTextBox";
            this.connectionStringNameTextBox.Size = new System.Drawing.Size(163, 20);
            this.connectionStringNameTextBox.TabIndex = 2;
            // 
            // OptionsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Caption = "Code generation options";
            this.ClientSize = new System.Drawing.Size(331, 173);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "OptionsForm";
            this.Text = "Options";
            this.DataCommitting += new System.ComponentModel.CancelEventHandler(this.OptionsForm_DataCommitting);
            this.panelContent.ResumeLayout(false);
            this.panelContent.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.CheckBox checkBoxUseNullableTypes;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxAccessModifier;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox connectionStringNameTextBox;
    }
}

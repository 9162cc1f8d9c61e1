namespace TalvaRel.Windows.Forms {
   partial class Form {
      #region	Private Variables
      private System.ComponentModel.IContainer components;

      #region	Private controls variables
      private TalvaRel.Windows.Forms.DoubleBufferedPanel FormHeader;
      private System.Windows.Forms.Timer FormTimer;
      #endregion
      #endregion

      #region	Windows Form Designer generated code

      protected override void Dispose(bool disposing) {
         if (disposing && (components != null)) {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      private void InitializeComponent() {
         this.components = new System.ComponentModel.Container();
         this.FormHeader = new DoubleBufferedPanel();
         this.FormTimer = new System.Windows.Forms.Timer(this.components);
         this.SuspendLayout();
         // 
         // FormHeader
         // 
         this.FormHeader.BackColor = System.Drawing.SystemColors.ControlLight;
         this.FormHeader.Dock = System.Windows.Forms.DockStyle.Top;
         this.FormHeader.Location = new System.Drawing.Point(0, 0);
         this.FormHeader.Margin = new System.Windows.Forms.Padding(0);
         this.FormHeader.Name = "FormHeader";
         this.FormHeader.Padding = new System.Windows.Forms.Padding(16);
         this.FormHeader.Size = new System.Drawing.Size(392, 70);
         this.FormHeader.TabIndex = 1;
         this.FormHeader.Paint += new System.Windows.Forms.PaintEventHandler(this.Form_Header_Paint);
         // 
         // FormTimer
         // 
         this.FormTimer.Tick += new System.EventHandler(this.Form_Timer_Tick);
         // 
         // Form
         // 
         this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
         this.ClientSize = new System.Drawing.Size(392, 343);
         this.Controls.Add(this.FormHeader);
         this.DoubleBuffered = true;
         this.Name = "Form";
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
         this.Text = "Form Title";
         this.ResumeLayout(false);

      }

      #endregion
   }
}

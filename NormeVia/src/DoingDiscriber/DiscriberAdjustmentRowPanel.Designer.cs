namespace NormeVia.DoingDiscriber
{
    partial class DiscriberAdjustmentRowPanel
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.BackColor = System.Drawing.Color.RoyalBlue;
            this.ForeColor = System.Drawing.Color.White;
            this.Name = "DiscriberAdjustmentRowPanel";
            this.ResumeLayout(false);
        }

        #endregion
    }
}

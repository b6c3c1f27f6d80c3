namespace NormeVia.DoingDiscriber
{
    partial class DiscriberStateAnimation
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
            this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.DoubleBuffered = true;
            this.Name = "DiscriberStateControl";
            this.Size = new System.Drawing.Size(292, 286);
            this.ResumeLayout(false);
        }

        #endregion
    }
}

namespace NormeVia
{
    partial class BrushEditorCtrl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
protected override void Dispose(bool disposing)
{
if (disposing && (components != null))
{
components.Dispose();
}
base.Dispose(disposing);
}

#region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
private void InitializeComponent()
{
            this.EditorHScrollBar = new System.Windows.Forms.HScrollBar();
            this.IncreaseScaleButton = new System.Windows.Forms.Button();
            this.DecreaseScaleButton = new System.Windows.Forms.Button();
            this.ScaleGroup = new System.Windows.Forms.GroupBox();
            this.ShowPointsCheckBox = new System.Windows.Forms.CheckBox();
            this.DrawBrushPanel = new NormeVia.UserCtrl();
            this.ScaleGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // EditorHScrollBar
            // 
            this.EditorHScrollBar.Location = new System.Drawing.Point(3, 84);
            this.EditorHScrollBar.Name = "EditorHScrollBar";
            this.EditorHScrollBar.Size = new System.Drawing.Size(580, 14);
            this.EditorHScrollBar.TabIndex = 0;
            // 
            // IncreaseScaleButton
            // 
            this.IncreaseScaleButton.ForeColor = System.Drawing.Color.Black;
            this.IncreaseScaleButton.Location = new System.Drawing.Point(6, 19);
            this.IncreaseScaleButton.Name = "IncreaseScaleButton";
            this.IncreaseScaleButton.Size = new System.Drawing.Size(20, 23);
            this.IncreaseScaleButton.TabIndex = 1;
            this.IncreaseScaleButton.Text = "+";
            this.IncreaseScaleButton.UseVisualStyleBackColor = true;
            this.IncreaseScaleButton.Click += new System.EventHandler(this.IncreaseScaleButton_Click);
            // 
            // DecreaseScaleButton
            // 
            this.DecreaseScaleButton.ForeColor = System.Drawing.Color.Black;
            this.DecreaseScaleButton.Location = new System.Drawing.Point(46, 19);
            this.DecreaseScaleButton.Name = "DecreaseScaleButton";
            this.DecreaseScaleButton.Size = new System.Drawing.Size(20, 23);
            this.DecreaseScaleButton.TabIndex = 1;
            this.DecreaseScaleButton.Text = "-";
            this.DecreaseScaleButton.UseVisualStyleBackColor = true;
            this.DecreaseScaleButton.Click += new System.EventHandler(this.DecreaseScaleButton_Click);
            // 
            // ScaleGroup
            // 
            this.ScaleGroup.Controls.Add(this.DecreaseScaleButton);
            this.ScaleGroup.Controls.Add(this.IncreaseScaleButton);
            this.ScaleGroup.Location = new System.Drawing.Point(592, 3);
            this.ScaleGroup.Name = "ScaleGroup";
            this.ScaleGroup.Size = new System.Drawing.Size(72, 53);
            this.ScaleGroup.TabIndex = 4;
            this.ScaleGroup.TabStop = false;
            this.ScaleGroup.Text = CLanguageSupport._G("Scale");
            // 
            // ShowPointsCheckBox
            // 
            this.ShowPointsCheckBox.AutoSize = true;
            this.ShowPointsCheckBox.Location = new System.Drawing.Point(592, 62);
            this.ShowPointsCheckBox.Name = "ShowPointsCheckBox";
            this.ShowPointsCheckBox.Size = new System.Drawing.Size(56, 17);
            this.ShowPointsCheckBox.TabIndex = 5;
            this.ShowPointsCheckBox.Text = CLanguageSupport._G("Points");
            this.ShowPointsCheckBox.UseVisualStyleBackColor = true;
            // 
            // DrawBrushPanel
            // 
            this.DrawBrushPanel.Location = new System.Drawing.Point(3, 3);
            this.DrawBrushPanel.Name = "DrawBrushPanel";
            this.DrawBrushPanel.Size = new System.Drawing.Size(579, 78);
            this.DrawBrushPanel.TabIndex = 6;
            // 
            // BrushEditorCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.RoyalBlue;
            this.Controls.Add(this.DrawBrushPanel);
            this.Controls.Add(this.ShowPointsCheckBox);
            this.Controls.Add(this.ScaleGroup);
            this.Controls.Add(this.EditorHScrollBar);
            this.ForeColor = System.Drawing.Color.White;
            this.Name = "BrushEditorCtrl";
            this.Size = new System.Drawing.Size(671, 108);
            this.ScaleGroup.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

}

#endregion

        private System.Windows.Forms.HScrollBar EditorHScrollBar;
        private System.Windows.Forms.Button IncreaseScaleButton;
        private System.Windows.Forms.Button DecreaseScaleButton;
        private System.Windows.Forms.GroupBox ScaleGroup;
        private System.Windows.Forms.CheckBox ShowPointsCheckBox;
        private UserCtrl DrawBrushPanel;
    }
}

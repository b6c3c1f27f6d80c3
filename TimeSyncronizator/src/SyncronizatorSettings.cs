/*
 * Settings control with an interval spinner and an enable checkbox, exposed as UpdateMinuteTime
 * and IsSyncronizeEnabled. Apply raises OnApplySettings without arguments, so subscribers read
 * those two properties themselves.
 */
using System;
using System.Windows.Forms;

namespace TimeSyncronizator
{
	/// <summary>
	/// Settings page of the time synchroniser in Global settings: the interval in minutes and the
	/// on/off switch; Apply raises OnApplySettings with the values shown.
	/// </summary>
	public class SyncronizatorSettings : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components = null;
		private NumericUpDown MinutesSpin;
		private CheckBox EnableCheck;
		private Label label1;
		private Button ApplyButton;

		public event OnApplySettingsDelegate OnApplySettings;

		public SyncronizatorSettings()
		{
			InitializeComponent();
		}

		public decimal UpdateMinuteTime
		{
			get { return MinutesSpin.Value; }
			// A value outside the spinner's Minimum and Maximum throws
			// ArgumentOutOfRangeException.
			set { MinutesSpin.Value = value; }
		}

		public bool IsSyncronizeEnabled
		{
			get { return EnableCheck.Checked; }
			set { EnableCheck.Checked = value; }
		}

		private void ApplyButton_Click(object sender, EventArgs e)
		{
			// Skipped when nothing has subscribed.
			if (OnApplySettings != null)
				OnApplySettings();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.MinutesSpin = new System.Windows.Forms.NumericUpDown();
			this.EnableCheck = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.ApplyButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.MinutesSpin)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 16);
			this.label1.Name = "label1";
			this.label1.Text = "Интервал синхронизации, мин";
			// 
			// MinutesSpin
			// 
			this.MinutesSpin.Location = new System.Drawing.Point(240, 12);
			this.MinutesSpin.Minimum = new decimal(-1);
			this.MinutesSpin.Maximum = new decimal(35791);
			this.MinutesSpin.Name = "MinutesSpin";
			this.MinutesSpin.Size = new System.Drawing.Size(80, 20);
			this.MinutesSpin.TabIndex = 0;
			this.MinutesSpin.Value = new decimal(60);
			// 
			// EnableCheck
			// 
			this.EnableCheck.AutoSize = true;
			this.EnableCheck.Checked = true;
			this.EnableCheck.Location = new System.Drawing.Point(12, 44);
			this.EnableCheck.Name = "EnableCheck";
			this.EnableCheck.TabIndex = 1;
			this.EnableCheck.Text = "Синхронизация включена";
			// 
			// ApplyButton
			// 
			this.ApplyButton.Location = new System.Drawing.Point(12, 76);
			this.ApplyButton.Name = "ApplyButton";
			this.ApplyButton.Size = new System.Drawing.Size(139, 23);
			this.ApplyButton.TabIndex = 2;
			this.ApplyButton.Text = DalreVia.CLanguageSupport._G("ApplyText");
			this.ApplyButton.UseVisualStyleBackColor = true;
			this.ApplyButton.Click += new System.EventHandler(this.ApplyButton_Click);
			// 
			// SyncronizatorSettings
			// 
			this.BackColor = System.Drawing.Color.RoyalBlue;
			this.ForeColor = System.Drawing.Color.White;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.MinutesSpin);
			this.Controls.Add(this.EnableCheck);
			this.Controls.Add(this.ApplyButton);
			this.Name = "SyncronizatorSettings";
			this.Size = new System.Drawing.Size(400, 120);
			((System.ComponentModel.ISupportInitialize)(this.MinutesSpin)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}

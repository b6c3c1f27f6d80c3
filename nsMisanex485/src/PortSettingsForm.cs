/*
 * Edits the port settings of one MISANEX485_DEVICE through a working copy: the constructor clones
 * the device it is given, fills the radio buttons, device combo and pause boxes from it, and the
 * radio and combo handlers write their choices only into that copy. Apply and OK check the four
 * pauses through the copy's TryToSetPauses, move the device lock when another device number was
 * picked, and then copy the edited values back into the original object. The device combo is
 * refilled both by the static FreeDeviceListChanged event and by a two-second timer. OK and Cancel
 * unsubscribe from the event, and closing the form stops the timer.
 */
namespace nsMisanex485
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows.Forms;

    public partial class PortSettingsForm : Form
    {
        // Fields
        private MISANEX485_DEVICE _ref2Settings;
        /// <summary>
        /// Working copy made by Clone; the original receives its values only through CopyFrom in
        /// Apply_Click or OKButton_Click.
        /// </summary>
        private MISANEX485_DEVICE _SaveParams;
        private System.Windows.Forms.Timer formTimer = new System.Windows.Forms.Timer();
        public int yy = -1;

        // Methods
        public PortSettingsForm(string path, MISANEX485_DEVICE devs)
        {
            this._ref2Settings = devs;
            // Cloning keeps edits invisible to the caller until they are committed, so Cancel can
            // leave the original as it was.
            this._SaveParams = devs.Clone();
            this.InitializeComponent();
            this.UpdateDeviceList();
            // This selection only succeeds if UpdateDeviceList put this number into the combo,
            // that is, the device is present or listed as free.
            this.DeviceCombo.SelectedItem = devs.DevNumber;
            MISANEX485_DEVICE.FreeDeviceListChanged += new MISANEX485_DEVICE.FreeDeviceListChangedDelegate(this.UpdateDeviceList);
            // A failed speed query is ignored; the form still opens, and the speed buttons show
            // whatever SpeedList already holds.
            try
            {
                devs.UpdateSpeedList();
            }
            catch (Misanex485FatalException)
            {
            }
            catch (System.Exception)
            {
            }
            this.UpdateSpeedOnForm(devs);

            // Parity codes are 0 for none, 2 for even and 3 for odd. Any other value is reset to 0
            // on the original object itself, not on the copy.
            switch (this._ref2Settings.Even)
            {
                case 0:
                    this.EvenNone.Checked = true;
                    break;

                case 2:
                    this.EvenEven.Checked = true;
                    break;

                case 3:
                    this.EvenOdd.Checked = true;
                    break;

                default:
                    this._ref2Settings.Even = 0;
                    this.EvenNone.Checked = true;
                    break;
            }

            // Only 1 or 2 stop bits are accepted; any other value is reset to 1 on the original
            // object.
            switch (this._ref2Settings.StopBits)
            {
                case 1:
                    this.StopBit1.Checked = true;
                    break;

                case 2:
                    this.StopBit2.Checked = true;
                    break;

                default:
                    this._ref2Settings.StopBits = 1;
                    this.StopBit1.Checked = true;
                    break;
            }
            this.Pause1Textbox.Text = this._SaveParams.Pause1.ToString();
            this.Pause2Textbox.Text = this._SaveParams.Pause2.ToString();
            this.Pause3Textbox.Text = this._SaveParams.Pause3.ToString();
            this.Pause4Textbox.Text = this._SaveParams.Pause4.ToString();
            this.formTimer.Tick += new System.EventHandler(this.UpdateEvent);
            // The device list is rebuilt every 2000 ms, in addition to the FreeDeviceListChanged
            // event.
            this.formTimer.Interval = 2000;
            this.formTimer.Start();
            // Stopping the timer on close keeps its ticks from rebuilding the combo of a closed
            // form.
            this.FormClosed += delegate { this.formTimer.Stop(); };
        }

        /// <summary>
        /// Does nothing unless the copy's device is present. Otherwise it checks the radio at index
        /// Baud, which must be 0 to 3, and relabels the first min(4, SpeedList.Count) buttons. For
        /// example, a SpeedList of two entries relabels Radio1 and Radio2, and Radio3 and Radio4
        /// keep their old text.
        /// </summary>
        private void UpdateSpeedOnForm(MISANEX485_DEVICE devs)
        {
            if (!MISANEX485_DEVICE.IsDevicePresent(this._SaveParams.DevNumber))
            {
                return;
            }
            RadioButton[] buttonArray = new RadioButton[] { this.Radio1, this.Radio2, this.Radio3, this.Radio4 };
            // The checked button comes from the original's Baud, even when devs is the working
            // copy.
            buttonArray[this._ref2Settings.Baud].Checked = true;
            int lastIndex = System.Math.Min(buttonArray.Length, devs.SpeedList.Count) - 1;
            int index = 0;
            while (index <= lastIndex)
            {
                buttonArray[index].Text = devs.SpeedList[index].ToString();
                index = unchecked(index + 1);
            }
        }

        /// <summary>
        /// Rebuilds the combo from scratch. When the copy's device is present, only its number is
        /// offered; otherwise every free device number is offered.
        /// </summary>
        private void UpdateDeviceList()
        {
            this.DeviceCombo.Items.Clear();
            if (!MISANEX485_DEVICE.IsDevicePresent(this._SaveParams.DevNumber))
            {
                List<int> FreeDevicesList = MISANEX485_DEVICE.GetFreeDevicesList();
                int lastIndex = FreeDevicesList.Count - 1;
                int index = 0;
                while (index <= lastIndex)
                {
                    this.DeviceCombo.Items.Add(FreeDevicesList[index]);
                    index = unchecked(index + 1);
                }
                return;
            }
            this.DeviceCombo.Items.Add(this._SaveParams.DevNumber);
        }

        /// <summary>
        /// Timer tick handler; it only refreshes the device combo.
        /// </summary>
        private void UpdateEvent(object sender, System.EventArgs ea)
        {
            this.UpdateDeviceList();
        }

        private void PortSettingsForm_Load(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Baud values 0 to 3 are indexes into Radio1 to Radio4 in UpdateSpeedOnForm. The rate a
        /// button shows comes from SpeedList, not from these handler names.
        /// </summary>
        private void Radio9600_CheckedChanged(object sender, System.EventArgs e)
        {
            this._SaveParams.Baud = 0;
        }

        private void Radio19200_CheckedChanged(object sender, System.EventArgs e)
        {
            this._SaveParams.Baud = 1;
        }

        private void Radio38400_CheckedChanged(object sender, System.EventArgs e)
        {
            this._SaveParams.Baud = 2;
        }

        private void Radio57600_CheckedChanged(object sender, System.EventArgs e)
        {
            this._SaveParams.Baud = 3;
        }

        /// <summary>
        /// The parity codes written here match the constructor's switch: none is 0, odd is 3, even
        /// is 2.
        /// </summary>
        private void EvenNone_CheckedChanged(object sender, System.EventArgs e)
        {
            this._SaveParams.Even = 0;
        }

        private void EvenOdd_CheckedChanged(object sender, System.EventArgs e)
        {
            this._SaveParams.Even = 3;
        }

        private void EvenEven_CheckedChanged(object sender, System.EventArgs e)
        {
            this._SaveParams.Even = 2;
        }

        private void StopBit1_CheckedChanged(object sender, System.EventArgs e)
        {
            this._SaveParams.StopBits = 1;
        }

        private void StopBit2_CheckedChanged(object sender, System.EventArgs e)
        {
            this._SaveParams.StopBits = 2;
        }

        /// <summary>
        /// Parses each box on its own. Text that is not an integer stores -1 for that pause and
        /// selects the box. If several boxes fail, the last one to fail keeps the focus.
        /// </summary>
        private void GetPausesFromTextBox()
        {
            try
            {
                this._SaveParams.Pause1 = int.Parse(this.Pause1Textbox.Text);
            }
            catch
            {
                this._SaveParams.Pause1 = -1;
                this.Pause1Textbox.Focus();
                this.Pause1Textbox.SelectAll();
            }

            try
            {
                this._SaveParams.Pause2 = int.Parse(this.Pause2Textbox.Text);
            }
            catch
            {
                this._SaveParams.Pause2 = -1;
                this.Pause2Textbox.Focus();
                this.Pause2Textbox.SelectAll();
            }

            try
            {
                this._SaveParams.Pause3 = int.Parse(this.Pause3Textbox.Text);
            }
            catch
            {
                this._SaveParams.Pause3 = -1;
                this.Pause3Textbox.Focus();
                this.Pause3Textbox.SelectAll();
            }

            try
            {
                this._SaveParams.Pause4 = int.Parse(this.Pause4Textbox.Text);
            }
            catch
            {
                this._SaveParams.Pause4 = -1;
                this.Pause4Textbox.Focus();
                this.Pause4Textbox.SelectAll();
            }
        }

        /// <summary>
        /// Writes the copy's four pauses back into the text boxes; the list argument is not read.
        /// </summary>
        private void ConverTextPausesFrom(List<int> lst)
        {
            this.Pause1Textbox.Text = this._SaveParams.Pause1.ToString();
            this.Pause2Textbox.Text = this._SaveParams.Pause2.ToString();
            this.Pause3Textbox.Text = this._SaveParams.Pause3.ToString();
            this.Pause4Textbox.Text = this._SaveParams.Pause4.ToString();
        }

        /// <summary>
        /// Returns true only when TryToSetPauses returns the same four values that were parsed. For
        /// example, if "abc" in box 2 parsed to -1 and the returned list holds 10 at index 1, box 2
        /// is rewritten to "10", a message appears and the method returns false. A fatal exception
        /// returns false without a message.
        /// </summary>
        private bool CheckPauses()
        {
            this.GetPausesFromTextBox();
            List<int> list = null;
            try
            {
                list = this._SaveParams.TryToSetPauses();
            }
            catch (Misanex485FatalException)
            {
                return false;
            }

            // Boxes and values share one order, so index i of the returned list is compared with
            // box i; the list must hold at least four entries.
            TextBox[] boxes = new TextBox[] { this.Pause1Textbox, this.Pause2Textbox, this.Pause3Textbox, this.Pause4Textbox };
            int[] values = new int[] { this._SaveParams.Pause1, this._SaveParams.Pause2, this._SaveParams.Pause3, this._SaveParams.Pause4 };
            bool valueAltered = false;
            int lastIndex = values.Length - 1;
            int index = 0;
            while (index <= lastIndex)
            {
                if (values[index] != list[index])
                {
                    valueAltered = true;
                    boxes[index].Text = list[index].ToString();
                }
                index = unchecked(index + 1);
            }
            if (!(valueAltered))
            {
                return true;
            }
            // The message reports invalid pause values. The boxes already show the corrected
            // values, so pressing the button again can succeed.
            MessageBox.Show("Заданы неверные значения пауз");
            return false;
        }

        /// <summary>
        /// Commits without closing the form, and copies into the original only when IsEqual reports
        /// a difference.
        /// </summary>
        private void Apply_Click(object sender, System.EventArgs e)
        {
            if (!(this.CheckPauses()))
            {
                return;
            }
            // The lock is switched only once the pauses are accepted, together with the settings.
            // DevNumber is -1 after Detach, and this test excludes it.
            if ((this._SaveParams.DevNumber != this._ref2Settings.DevNumber) && (this._SaveParams.DevNumber > 0))
            {
                // The old device is unlocked before the new one is locked.
                this._ref2Settings.UnlockDevice();
                this._SaveParams.LockDevice();
            }
            if (!(this._SaveParams.IsEqual(this._ref2Settings)))
            {
                this._ref2Settings.CopyFrom(this._SaveParams);
            }
        }

        /// <summary>
        /// Unsubscribes before any validation, so even if the pauses fail, the combo is refreshed
        /// only by the timer from then on.
        /// </summary>
        private void OKButton_Click(object sender, System.EventArgs e)
        {
            MISANEX485_DEVICE.FreeDeviceListChanged -= new MISANEX485_DEVICE.FreeDeviceListChangedDelegate(this.UpdateDeviceList);
            if (this._SaveParams.IsEqual(this._ref2Settings))
            {
                // When nothing differs, Cancel is preset. On a modal form this value closes the
                // dialog unless a successful commit below replaces it with OK.
                DialogResult = DialogResult.Cancel;
            }
            if (this.CheckPauses() && (this._SaveParams.DevNumber > 0))
            {
                // The lock moves to the chosen device only when its settings are committed.
                if (this._SaveParams.DevNumber != this._ref2Settings.DevNumber)
                {
                    this._ref2Settings.UnlockDevice();
                    this._SaveParams.LockDevice();
                }
                DialogResult = DialogResult.OK;
                // CopyFrom runs after the lock swap, so the original takes the new device number
                // only once that device is locked.
                this._ref2Settings.CopyFrom(this._SaveParams);
                DialogResult = DialogResult.OK;
            }
        }

        private void Cancel_Click(object sender, System.EventArgs e)
        {
            // Nothing is copied back. Parity or stop-bit defaults written by the constructor
            // remain on the original, however.
            MISANEX485_DEVICE.FreeDeviceListChanged -= new MISANEX485_DEVICE.FreeDeviceListChangedDelegate(this.UpdateDeviceList);
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Runs when a device is chosen. Device number 0 is ignored. Otherwise the number goes into
        /// the copy, its speed list is reloaded with failures ignored, closeDev is called for that
        /// number, and the speed buttons are relabelled.
        /// </summary>
        private void DeviceCombo_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (this.DeviceCombo.SelectedItem != null)
            {
                // Combo items are always boxed ints, added by UpdateDeviceList.
                int DevNum = (int) this.DeviceCombo.SelectedItem;
                if (DevNum == 0)
                {
                    return;
                }
                this._SaveParams.DevNumber = DevNum;
                try
                {
                    this._SaveParams.UpdateSpeedList();
                }
                catch (Misanex485FatalException)
                {
                }
                catch (System.Exception)
                {
                }
                MISANEX485_DEVICE.closeDev(this._SaveParams.DevNumber);
                this.UpdateSpeedOnForm(this._SaveParams);
            }
        }

        /// <summary>
        /// Works only while the copy still refers to the original's device. The original is
        /// unlocked immediately rather than at commit, and the copy's number of -1 keeps Apply and
        /// OK from locking anything.
        /// </summary>
        private void Detach_Click(object sender, System.EventArgs e)
        {
            if ((this._SaveParams.DevNumber == this._ref2Settings.DevNumber) && (this._SaveParams.DevNumber > 0))
            {
                this._SaveParams.DevNumber = -1;
                this._ref2Settings.UnlockDevice();
                // All of these clear the combo, so no device stays shown as selected.
                this.DeviceCombo.SelectedItem = null;
                this.DeviceCombo.SelectedText = "";
                this.DeviceCombo.SelectedIndex = -1;
                this.DeviceCombo.Text = "";
            }
        }

        private void dinaslink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens a fixed web address with iexplore.exe.
            Process.Start("iexplore.exe", "www.vendor.example");
        }

        private void MasterMode_Checked(object sender, System.EventArgs e)
        {
        }

        private void SlaveMode_Checked(object sender, System.EventArgs e)
        {
        }
    }
}

/*
 * Edits a memory map, a list of sections that each have a name, a byte count and a buffer count,
 * shown as rows of a ListView whose first column holds the 1-based row number. Rows come from a
 * .dat file (LoadMemMap), from the manager's MemMapSectionsInfo, or from EditMemMapDataForm when
 * adding, inserting or changing a section. Rows go out to a file (SaveAs) or to the manager
 * (SaveToProject_Click, which OK also runs). The ListView text is the only copy of the data, so
 * the size totals and the project export parse the numbers back from the cell text. SaveDataFlag
 * goes false on edits, and Cancel, Open and Load-from-project ask before discarding rows while it
 * is false.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using NormeVia;
using System.IO;

namespace NormeVia.MemMapMaker
{
    public class MemMapEditForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Localized title prefix; the current file name is appended in brackets after open,
        /// save-as or load-from-project.
        /// </summary>
        string _CaptionText;
        private System.Windows.Forms.ListView SectionsList;
        private System.Windows.Forms.Button AddSectionBtn;
        private System.Windows.Forms.Button InsertSectionBtn;
        private System.Windows.Forms.Button RemoveSectionBtn;
        private System.Windows.Forms.Button OkBtn;
        private System.Windows.Forms.Button CancelBtn;
        private System.Windows.Forms.Button OpenMemMapBtn;
        private System.Windows.Forms.Button SaveAsBtn;
        private System.Windows.Forms.Button ChangeSectionDataBtn;
        private System.Windows.Forms.Label TotalSizeMemMapText;
        private System.Windows.Forms.Label TotalMapSizeLabel;
        private System.Windows.Forms.Label KbLabel1;
        private System.Windows.Forms.Label MomentarySizeText;
        private System.Windows.Forms.Label MomentaryMemMapSizeLabel;
        private System.Windows.Forms.Label KbLabel2;
        private System.Windows.Forms.Button SaveToProjectBtn;
        private System.Windows.Forms.Button LoadFromProjectBtn;

        /// <summary>
        /// Set false by add, insert, remove and change, and set true at the end of a successful
        /// LoadMemMap and of SaveAs; only the discard prompts read it.
        /// </summary>
        private bool SaveDataFlag
        {
            get
            {
                return _bSaveDataFlag;
            }
            set
            {
                _bSaveDataFlag = value;
            }
        }
        private bool _bSaveDataFlag = true;
        /// <summary>
        /// Project manager from the constructor; its MemMapSectionsInfo list and MemMapFileName are
        /// what the two project buttons exchange with the ListView.
        /// </summary>
        CGraphObjectsManager _ref2Manager = null;
        /// <summary>
        /// Empty until a file is opened or saved or a name is taken from the project, and passed to
        /// the manager on save-to-project.
        /// </summary>
        string _MemMapFileName = "";

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// A null manager throws ArgumentException; the constructor then builds the four columns
        /// (number, name, bytes, buffers) and sets the project buttons' state.
        /// </summary>
        public MemMapEditForm(CGraphObjectsManager manager)
        {
            if (manager == null)
                throw new System.ArgumentException();

            _ref2Manager = manager;

			//
			// Required for Windows Form Designer support
            //
            InitializeComponent();

            _CaptionText = CLanguageSupport._G("EditingMemMap");

            SectionsList.FullRowSelect = true;
            SectionsList.HideSelection = false;
            // The -2 widths given here are replaced below by fractions of the form width.
            SectionsList.Columns.Add(CLanguageSupport._G("Number"), -2, HorizontalAlignment.Center);
            SectionsList.Columns.Add(CLanguageSupport._G("Name"), -2, HorizontalAlignment.Center);
            SectionsList.Columns.Add(CLanguageSupport._G("BytesQuantity"), -2, HorizontalAlignment.Left);
            SectionsList.Columns.Add(CLanguageSupport._G("BuffQuantity"), -2, HorizontalAlignment.Left);

            SectionsList.Font = new Font(CLanguageSupport._G("Arial"), 12f, FontStyle.Bold);
            SectionsList.Columns[0].TextAlign = HorizontalAlignment.Center;
            SectionsList.Columns[1].TextAlign = HorizontalAlignment.Center;
            SectionsList.Columns[2].TextAlign = HorizontalAlignment.Center;
            SectionsList.Columns[3].TextAlign = HorizontalAlignment.Center;

            // Integer percentages of the form width: with Width 600 the columns get 60, 60, 90 and
            // 60 pixels.
            SectionsList.Columns[0].Width = (Width * 10) / 100;
            SectionsList.Columns[1].Width = (Width * 10) / 100;
            SectionsList.Columns[2].Width = (Width * 15) / 100;
            SectionsList.Columns[3].Width = (Width * 10) / 100;

            // Saving to the project is disabled until a file has been opened or saved; loading
            // from it is enabled only when the manager already holds sections.
            SaveToProjectBtn.Enabled = false;
            if (_ref2Manager.MemMapSectionsInfo.Count == 0)
                LoadFromProjectBtn.Enabled = false;
            else
                LoadFromProjectBtn.Enabled = true;
            // Changing Width raises OnSizeChanged, which lays out the list and buttons against the
            // client area once the controls exist.
            Width += 1;
        }

        /// <summary>
        /// Gives the listed sections to the project, as "LoadAtProject" does, and closes.
        /// </summary>
        void OkBtn_Click(System.Object sender, System.EventArgs e)
        {
            SaveToProject_Click(sender, e);
            Close();
        }

        /// <summary>
        /// Asks only while edits are unsaved; any answer other than Yes keeps the form open.
        /// </summary>
        void CancelBtn_Click(System.Object sender, System.EventArgs e)
        {
            if (SaveDataFlag == false)
                if (MessageBox.Show(CLanguageSupport._G("MemMapDataNotSaved"), CLanguageSupport._G("Attention"), MessageBoxButtons.YesNo) != DialogResult.Yes)
                    return;
            Close();
        }

        void AddSectionBtn_Click(System.Object sender, System.EventArgs e)
        {
            // The dialog opens with defaults of 20 buffers, 2 bytes and an empty name; on OK the
            // row is appended with number Count + 1, so no renumbering is needed.
            EditMemMapDataForm memMapFormDlg = new EditMemMapDataForm();
            memMapFormDlg.InsertMode = false;
            memMapFormDlg.SectionData.BuffQuantity = 20;
            memMapFormDlg.SectionData.BytesQuantity = 2;
            memMapFormDlg.SectionData.RegName = "";
            memMapFormDlg.SetDataToEdits();

            if (memMapFormDlg.ShowDialog() == DialogResult.OK)
            {
                ListViewItem memMapListItem = new ListViewItem((SectionsList.Items.Count + 1).ToString(), -1);
                memMapListItem.UseItemStyleForSubItems = true;
                memMapListItem.SubItems.Add(memMapFormDlg.SectionData.RegName);
                memMapListItem.SubItems.Add(memMapFormDlg.SectionData.BytesQuantity.ToString());
                memMapListItem.SubItems.Add(memMapFormDlg.SectionData.BuffQuantity.ToString());
                SectionsList.Items.Add(memMapListItem);
                SaveDataFlag = false;
                UpdateTotalAndMomentaryMemMapSize();
            }
        }

        /// <summary>
        /// InsertIndex is 1-based and defaults to just below the selection: selected row index 2
        /// gives InsertIndex 3, so the new row lands at index 2 + 1; with no selection it is 1, the
        /// top.
        /// </summary>
        void InsertSectionBtn_Click(System.Object sender, System.EventArgs e)
        {
            EditMemMapDataForm memMapFormDlg = new EditMemMapDataForm();
            memMapFormDlg.InsertMode = true;
            if (SectionsList.SelectedIndices != null && SectionsList.SelectedIndices.Count > 0)
                memMapFormDlg.SectionData.InsertIndex = SectionsList.SelectedIndices[0] + 1;
            else
                memMapFormDlg.SectionData.InsertIndex = 1;
            memMapFormDlg.SectionData.BuffQuantity = 20;
            memMapFormDlg.SectionData.BytesQuantity = 2;
            memMapFormDlg.SectionData.RegName = "";
            memMapFormDlg.SetDataToEdits();

            if (memMapFormDlg.ShowDialog() == DialogResult.OK)
            {
                ListViewItem memMapListItem = new ListViewItem((SectionsList.Items.Count + 1).ToString(), -1);
                memMapListItem.UseItemStyleForSubItems = true;
                memMapListItem.SubItems.Add(memMapFormDlg.SectionData.RegName);
                memMapListItem.SubItems.Add(memMapFormDlg.SectionData.BytesQuantity.ToString());
                memMapListItem.SubItems.Add(memMapFormDlg.SectionData.BuffQuantity.ToString());
                // InsertIndex is read back after the dialog closes, and 1 is subtracted to get the
                // ListView position.
                SectionsList.Items.Insert(memMapFormDlg.SectionData.InsertIndex - 1, memMapListItem);

                // The new row was created with number Count + 1 and every row below it moved down,
                // so all numbers are rewritten.
                RefreshSectionsList();
                SaveDataFlag = false;
                UpdateTotalAndMomentaryMemMapSize();
            }
        }

        /// <summary>
        /// Removes the first selected row, renumbers, then selects the row now at the same index,
        /// or the last row when the removed one was last.
        /// </summary>
        void RemoveSectionBtn_Click(System.Object sender, System.EventArgs e)
        {
            if (SectionsList.SelectedItems == null || SectionsList.SelectedItems.Count == 0)
                return;
            int SelectedIndex = SectionsList.Items.IndexOf(SectionsList.SelectedItems[0]);
            SectionsList.Items.Remove(SectionsList.SelectedItems[0]);

            RefreshSectionsList();
            SaveDataFlag = false;
            UpdateTotalAndMomentaryMemMapSize();
            // Example: with 5 rows, removing index 4 leaves 4 rows, 4 >= 4, so index 3 is
            // selected; removing index 1 selects the row that was at index 2.
            if (SelectedIndex >= SectionsList.Items.Count && SectionsList.Items.Count > 0)
            {
                SectionsList.Items[SectionsList.Items.Count - 1].Selected = true;
            }
            else
                if (SectionsList.Items.Count > 0)
                    SectionsList.Items[SelectedIndex].Selected = true;
        }

        /// <summary>
        /// Copies the selected row's cells into the dialog and writes the dialog's values back on
        /// OK; nothing happens without a selection.
        /// </summary>
        void ChangeSectionData_Click(System.Object sender, System.EventArgs e)
        {
            if (SectionsList.SelectedItems == null || SectionsList.SelectedItems.Count == 0)
                return;
            EditMemMapDataForm memMapFormDlg = new EditMemMapDataForm();
            memMapFormDlg.InsertMode = false;
            // Cells hold the text written by this form, so int.Parse gets back the numbers stored
            // there.
            memMapFormDlg.SectionData.BuffQuantity = int.Parse(SectionsList.SelectedItems[0].SubItems[3].Text);
            memMapFormDlg.SectionData.BytesQuantity = int.Parse(SectionsList.SelectedItems[0].SubItems[2].Text);
            memMapFormDlg.SectionData.RegName = SectionsList.SelectedItems[0].SubItems[1].Text;
            memMapFormDlg.SetDataToEdits();

            if (memMapFormDlg.ShowDialog() == DialogResult.OK)
            {
                SectionsList.SelectedItems[0].SubItems[1].Text = memMapFormDlg.SectionData.RegName;
                SectionsList.SelectedItems[0].SubItems[2].Text = memMapFormDlg.SectionData.BytesQuantity.ToString();
                SectionsList.SelectedItems[0].SubItems[3].Text = memMapFormDlg.SectionData.BuffQuantity.ToString();
                SaveDataFlag = false;
                UpdateTotalAndMomentaryMemMapSize();
            }
        }

        /// <summary>
        /// Rewrites the first column with each row's 1-based position, needed after any insert,
        /// remove or bulk load.
        /// </summary>
        void RefreshSectionsList()
        {
            for (int i = 0; i < SectionsList.Items.Count; i++)
            {
                SectionsList.Items[i].SubItems[0].Text = (i + 1).ToString();
            }
        }

        /// <summary>
        /// The momentary size is the sum of the byte counts and the total is the sum of bytes times
        /// buffers, each divided by 1024 with integer truncation.
        /// </summary>
        void UpdateTotalAndMomentaryMemMapSize()
        {
            int totalMapSize = 0, momentaryMapSize = 0;
            try
            {
                for (int i = 0; i < SectionsList.Items.Count; i++)
                {
                    int secSize = int.Parse(SectionsList.Items[i].SubItems[2].Text);
                    int buffQ = int.Parse(SectionsList.Items[i].SubItems[3].Text);
                    // Example: one section of 512 bytes with 20 buffers gives momentary 512 / 1024
                    // = 0 and total 10240 / 1024 = 10.
                    momentaryMapSize += secSize;
                    totalMapSize += (buffQ) * (secSize);
                }
                momentaryMapSize /= 1024;
                totalMapSize /= 1024;
                TotalMapSizeLabel.Text = totalMapSize.ToString();
                MomentaryMemMapSizeLabel.Text = momentaryMapSize.ToString();
            }
            catch
            {
                // Any cell that does not parse as an int makes both labels show the localized
                // "Unknown" text.
                TotalMapSizeLabel.Text = CLanguageSupport._G("Unknown");
                MomentaryMemMapSizeLabel.Text = CLanguageSupport._G("Unknown");
            }
        }

        void OpenMemMapBtn_Click(System.Object sender, System.EventArgs e)
        {
            // Here only a No answer aborts; the list is replaced only if the user then picks a
            // file.
            if (SaveDataFlag == false)
                if (MessageBox.Show(CLanguageSupport._G("MemMapNotSaved2"), CLanguageSupport._G("Attention"), MessageBoxButtons.YesNo) == DialogResult.No)
                    return;
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            // InitialDirectory gets the executable's file path; RestoreDirectory makes the dialog
            // put back the process's current directory when it closes.
            openFileDialog1.InitialDirectory = Application.ExecutablePath;
            openFileDialog1.Filter = "dat files (*.dat)|*.dat|All files (*.dat)|*.dat";
            // FilterIndex is 1-based, so 2 selects the second filter entry; both entries match
            // *.dat.
            openFileDialog1.FilterIndex = 2;
            openFileDialog1.RestoreDirectory = true;

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // The list is cleared before reading, so after a failed load it keeps only the
                // rows read before the error, and the file name and caption stay as they were.
                SectionsList.Items.Clear();
                if (LoadMemMap(openFileDialog1.FileName) == false)
                    MessageBox.Show(CLanguageSupport._G("ErrorAtLoadingMemMap"));
                else
                {
                    _MemMapFileName = openFileDialog1.FileName;
                    this.Text = _CaptionText + "[" + openFileDialog1.FileName + "]";
                    SaveToProjectBtn.Enabled = true;
                }
                UpdateTotalAndMomentaryMemMapSize();
            }
        }

        /// <summary>
        /// After SaveAs returns, the file name and caption are updated and saving to the project is
        /// enabled.
        /// </summary>
        void SaveAsBtn_Click(System.Object sender, System.EventArgs e)
        {
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.InitialDirectory = Application.ExecutablePath;
            saveFileDialog1.Filter = "txt files (*.dat)|*.dat|All files (*.dat)|*.dat";
            saveFileDialog1.FilterIndex = 2;
            saveFileDialog1.RestoreDirectory = true;
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                SaveAs(saveFileDialog1.FileName);
                _MemMapFileName = saveFileDialog1.FileName;
                this.Text = _CaptionText + "[" + saveFileDialog1.FileName + "]";
                SaveToProjectBtn.Enabled = true;
            }
        }

        /// <summary>
        /// Splits at the first '=': "reg = 2, 20" gives sParam "reg " and sName " 2, 20",
        /// untrimmed; without '=' both stay null.
        /// </summary>
        public void GetSParams(string sIn, out string sParam, out string sName)
        {
            sParam = null; sName = null;
            int index = sIn.IndexOf("=");
            // определяем номер позиции, в которой находится =
            if (index >= 0)
            {
                sParam = sIn.Substring(0, index);// пишем здесь в sParam часть строки до =
                sName = sIn.Remove(0, index + 1);// пишем здесь в sName часть строки после =
            }
        }

        /// <summary>
        /// Skips the first line as a header, reads the version from the second, then fills the list
        /// by the line format for that version; any exception returns false, and a version that is
        /// neither 0.1 nor 0.26 reads no rows yet returns true.
        /// </summary>
        bool LoadMemMap(string fname)
        {
            try
            {
                using (StreamReader sr = new StreamReader(fname))
                {
                    string sParam, sName;
                    string s = sr.ReadLine();
                    s = sr.ReadLine(); // строка с версией: version=...
                    GetSParams(s, out sParam, out sName);
                    // SaveAs writes the version in the current culture, so a map saved where the
                    // decimal separator is a comma says "0,26"; either separator is read here.
                    if (double.Parse(sName.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) == 0.1)
                    {
                        // Version 0.1 lines are "name=bytes": the name is trimmed of spaces and
                        // tabs, sName goes into the bytes column unparsed, and every section gets
                        // 20 buffers.
                        while (!sr.EndOfStream)
                        {
                            GetSParams(sr.ReadLine(), out sParam, out sName);
                            if (sParam.Length > 0)
                                for (;
                                    ((sParam[0] == ' ') || (sParam[0] == '\t')) && sParam.Length > 0;
                                    sParam = sParam.Remove(0, 1)) ;
                            if (sParam.Length > 0)
                                for (;
                                    ((sParam[sParam.Length - 1] == ' ') || (sParam[sParam.Length - 1] == '\t')) && (sParam.Length > 0);
                                    sParam = sParam.Remove(sParam.Length - 1, 1)) ;
                            ListViewItem memMapListItem = new ListViewItem((SectionsList.Items.Count + 1).ToString(), -1);
                            memMapListItem.UseItemStyleForSubItems = true;
                            memMapListItem.SubItems.Add(sParam);
                            memMapListItem.SubItems.Add(sName);
                            memMapListItem.SubItems.Add("20");
                            SectionsList.Items.Add(memMapListItem);
                            RefreshSectionsList();
                            SaveDataFlag = false;
                        }
                    }
                    else if (double.Parse(sName.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) == 0.26)
                    {
                        // Version 0.26 lines are "name = bytes, buffers", the shape SaveAs writes.
                        while (!sr.EndOfStream)
                        {
                            string line = sr.ReadLine();
                            // Shorter lines, such as blank ones, are skipped; every other line
                            // needs '=' and ',' or parsing throws and the whole load returns
                            // false.
                            if (line.Length < 5) // все строки должны иметь миним 5 символов
                                continue;
                            GetSParams(line, out sParam, out sName);
                            if (sParam.Length > 0)
                                for (;
                                    ((sParam[0] == ' ') || (sParam[0] == '\t')) && sParam.Length > 0;
                                    sParam = sParam.Remove(0, 1)) ;
                            if (sParam.Length > 0)
                                for (;
                                    ((sParam[sParam.Length - 1] == ' ') || (sParam[sParam.Length - 1] == '\t')) && (sParam.Length > 0);
                                    sParam = sParam.Remove(sParam.Length - 1, 1)) ;
                            // For sName " 2, 20" the comma is at 2, bytesS is " 2" and sName
                            // becomes " 20"; int.Parse accepts the surrounding spaces, giving 2
                            // and 20.
                            int index = sName.IndexOf(',');
                                    string bytesS = sName.Substring(0, index);
                            sName = sName.Remove(0, index + 1);
                            int bytes = int.Parse(bytesS);
                            int buffers = int.Parse(sName);
                            ListViewItem memMapListItem = new ListViewItem((SectionsList.Items.Count + 1).ToString(), -1);
                            memMapListItem.UseItemStyleForSubItems = true;
                            memMapListItem.SubItems.Add(sParam);
                            memMapListItem.SubItems.Add(bytes.ToString());
                            memMapListItem.SubItems.Add(buffers.ToString());
                            SectionsList.Items.Add(memMapListItem);
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
            // A load that ends without an exception counts as saved, since the rows match the
            // file.
            SaveDataFlag = true;
            return true;
        }

        /// <summary>
        /// Writes a header line with the current time, the line "version = 0.26 ", then one "name =
        /// bytes, buffers" line per row; a write error shows a message instead of throwing.
        /// </summary>
        void SaveAs(string fname)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(fname))
                {
                    sw.WriteLine("MEMORY MAP FILE (QUABETOR's structure), created by MemMapEditor:" + DateTime.Now.ToString());
                    // Written in the current culture, as LoadMemMap reads it back through
                    // double.Parse.
                    sw.WriteLine("version = " + (0.26).ToString() + " ");
                    for (int i = 0; i < SectionsList.Items.Count; i++)
                    {
                        sw.WriteLine(
                        SectionsList.Items[i].SubItems[1].Text
                        + " = " + SectionsList.Items[i].SubItems[2].Text
                        + ", " + SectionsList.Items[i].SubItems[3].Text
                        );
                    }
                }
            }
            catch
            {
                MessageBox.Show(CLanguageSupport._G("ErrorAtSavingMemMap"));
            }
            // Set whether or not the write succeeded.
            SaveDataFlag = true;
        }

        /// <summary>
        /// Empty handler attached to Click of the size and Kb labels.
        /// </summary>
        void label2_Click(System.Object sender, System.EventArgs e)
        {
        }




        /// <summary>
        /// Keeps the list filling the left side and the buttons in a column to its right; it
        /// returns early when called before InitializeComponent has created the controls.
        /// </summary>
        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            if (SectionsList == null)
                return;
            // With the designer's client width 587, Left 12 and button width 150, the list is 587
            // - 24 - 10 - 150 = 403 wide, so the buttons go at 415 + 10 = 425.
            SectionsList.Width = ClientRectangle.Width - 2 * SectionsList.Left - 10 - AddSectionBtn.Width;

            AddSectionBtn.Left = SectionsList.Right + 10;
            ChangeSectionDataBtn.Left = SectionsList.Right + 10;
            InsertSectionBtn.Left = SectionsList.Right + 10;
            RemoveSectionBtn.Left = SectionsList.Right + 10;
            OpenMemMapBtn.Left = SectionsList.Right + 10;
            SaveAsBtn.Left = SectionsList.Right + 10;
            SaveToProjectBtn.Left = SectionsList.Right + 10;
            LoadFromProjectBtn.Left = SectionsList.Right + 10;
            TotalSizeMemMapText.Left = SectionsList.Right + 10;
            // Each Kb label sits 10 px from the right edge, with its number label placed directly
            // to its left.
            KbLabel1.Left = ClientRectangle.Width - KbLabel1.Width - 10;
            TotalMapSizeLabel.Left = KbLabel1.Left - TotalMapSizeLabel.Width;
            KbLabel2.Left = ClientRectangle.Width - KbLabel2.Width - 10;
            MomentaryMemMapSizeLabel.Left = KbLabel2.Left - MomentaryMemMapSizeLabel.Width;
            MomentarySizeText.Left = SectionsList.Right + 10;

            // With client width 587, OK goes to (587 - 97 - 40 - 91) / 2 = 179 and Cancel 20 px
            // after it, at 296.
            OkBtn.Left = (ClientRectangle.Width - OkBtn.Width - 40 - CancelBtn.Width) / 2;
            CancelBtn.Left = OkBtn.Right + 20;

            // With client height 419 and list top 12, the list gets 419 - 12 - 20 - 23 - 10 = 354
            // px, and both buttons sit at 376.
            SectionsList.Height = ClientRectangle.Height - SectionsList.Top - 20 - OkBtn.Height - 10;
            OkBtn.Top = SectionsList.Bottom + 10;
            CancelBtn.Top = SectionsList.Bottom + 10;
        }

        /// <summary>
        /// Replaces the manager's whole section list with the ListView rows in order and hands it
        /// the current file name; SaveDataFlag and the file on disk are untouched.
        /// </summary>
        void SaveToProject_Click(System.Object sender, System.EventArgs e)
        {
            _ref2Manager.MemMapSectionsInfo.Clear();
            _ref2Manager.MemMapFileName = _MemMapFileName;
            for (int i = 0; i < SectionsList.Items.Count; i++)
            {
                SECTIONSTRUCT ss = new SECTIONSTRUCT();
                ss.RegName = SectionsList.Items[i].SubItems[1].Text;
                // A cell that is not an int makes int.Parse throw here, since this handler catches
                // nothing.
                ss.BytesQuantity = int.Parse(SectionsList.Items[i].SubItems[2].Text);
                ss.BuffQuantity = int.Parse(SectionsList.Items[i].SubItems[3].Text);
                _ref2Manager.MemMapSectionsInfo.Add(ss);
            }
        }

        /// <summary>
        /// Here only a No answer aborts; the rows, file name and caption are replaced from the
        /// manager, and SaveDataFlag is left as it was.
        /// </summary>
        void LoadFromProject_Click(System.Object sender, System.EventArgs e)
        {
            if (SaveDataFlag == false)
                if (MessageBox.Show(CLanguageSupport._G("MemMapNotSaved2"), CLanguageSupport._G("Attention"), MessageBoxButtons.YesNo) == DialogResult.No)
                    return;

            _MemMapFileName = _ref2Manager.MemMapFileName;
            this.Text = _CaptionText + "[" + _MemMapFileName + "]";
            SectionsList.Items.Clear();
            for (int i = 0; i < _ref2Manager.MemMapSectionsInfo.Count; i++)
            {
                ListViewItem memMapListItem = new ListViewItem((i + 1).ToString(), -1);
                memMapListItem.UseItemStyleForSubItems = true;
                memMapListItem.SubItems.Add(_ref2Manager.MemMapSectionsInfo[i].RegName);
                memMapListItem.SubItems.Add(_ref2Manager.MemMapSectionsInfo[i].BytesQuantity.ToString());
                memMapListItem.SubItems.Add(_ref2Manager.MemMapSectionsInfo[i].BuffQuantity.ToString());
                SectionsList.Items.Add(memMapListItem);
            }
            RefreshSectionsList();
            UpdateTotalAndMomentaryMemMapSize();
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer container only on an explicit Dispose, not from a finalizer.
			if (disposing && components != null) 
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
            this.SectionsList = new ListView();
            this.AddSectionBtn = new Button();
            this.InsertSectionBtn = new Button();
            this.RemoveSectionBtn = new Button();
            this.OkBtn = new Button();
            this.CancelBtn = new Button();
            this.OpenMemMapBtn = new Button();
            this.SaveAsBtn = new Button();
            this.ChangeSectionDataBtn = new Button();
            this.TotalSizeMemMapText = new Label();
            this.TotalMapSizeLabel = new Label();
            this.KbLabel1 = new Label();
            this.MomentarySizeText = new Label();
            this.MomentaryMemMapSizeLabel = new Label();
            this.KbLabel2 = new Label();
            this.SaveToProjectBtn = new Button();
            this.LoadFromProjectBtn = new Button();
            this.SuspendLayout();
            // 
            // SectionsList
            // 
            this.SectionsList.BackColor = Color.RoyalBlue;
            this.SectionsList.ForeColor = Color.White;
            this.SectionsList.GridLines = true;
            this.SectionsList.Location = new Point(12, 12);
            this.SectionsList.Name = "SectionsList";
            this.SectionsList.Size = new Size(407, 366);
            this.SectionsList.TabIndex = 0;
            this.SectionsList.UseCompatibleStateImageBehavior = false;
            this.SectionsList.View = View.Details;
            // 
            // AddSectionBtn
            // 
            this.AddSectionBtn.ForeColor = Color.Black;
            this.AddSectionBtn.Location = new Point(425, 23);
            this.AddSectionBtn.Name = "AddSectionBtn";
            this.AddSectionBtn.Size = new Size(150, 23);
            this.AddSectionBtn.TabIndex = 1;
            this.AddSectionBtn.Text = CLanguageSupport._G("AddSection");
            this.AddSectionBtn.UseVisualStyleBackColor = true;
            this.AddSectionBtn.Click += new EventHandler(this.AddSectionBtn_Click);
            // 
            // InsertSectionBtn
            // 
            this.InsertSectionBtn.ForeColor = Color.Black;
            this.InsertSectionBtn.Location = new Point(425, 80);
            this.InsertSectionBtn.Name = "InsertSectionBtn";
            this.InsertSectionBtn.Size = new Size(150, 23);
            this.InsertSectionBtn.TabIndex = 1;
            this.InsertSectionBtn.Text = CLanguageSupport._G("InsertSection");
            this.InsertSectionBtn.UseVisualStyleBackColor = true;
            this.InsertSectionBtn.Click += new EventHandler(this.InsertSectionBtn_Click);
            // 
            // RemoveSectionBtn
            // 
            this.RemoveSectionBtn.ForeColor = Color.Black;
            this.RemoveSectionBtn.Location = new Point(425, 109);
            this.RemoveSectionBtn.Name = "RemoveSectionBtn";
            this.RemoveSectionBtn.Size = new Size(150, 23);
            this.RemoveSectionBtn.TabIndex = 1;
            this.RemoveSectionBtn.Text = CLanguageSupport._G("RemoveSection");
            this.RemoveSectionBtn.UseVisualStyleBackColor = true;
            this.RemoveSectionBtn.Click += new EventHandler(this.RemoveSectionBtn_Click);
            // 
            // OkBtn
            // 
            this.OkBtn.ForeColor = Color.Black;
            this.OkBtn.Location = new Point(49, 384);
            this.OkBtn.Name = "OkBtn";
            this.OkBtn.Size = new Size(97, 23);
            this.OkBtn.TabIndex = 1;
            this.OkBtn.Text = CLanguageSupport._G("ApplyText");
            this.OkBtn.UseVisualStyleBackColor = true;
            this.OkBtn.Click += new EventHandler(this.OkBtn_Click);
            // 
            // CancelBtn
            // 
            this.CancelBtn.ForeColor = Color.Black;
            this.CancelBtn.Location = new Point(439, 384);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new Size(91, 23);
            this.CancelBtn.TabIndex = 1;
            this.CancelBtn.Text = CLanguageSupport._G("CancelText");
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new EventHandler(this.CancelBtn_Click);
            // 
            // OpenMemMapBtn
            // 
            this.OpenMemMapBtn.ForeColor = Color.Black;
            this.OpenMemMapBtn.Location = new Point(428, 151);
            this.OpenMemMapBtn.Name = "OpenMemMapBtn";
            this.OpenMemMapBtn.Size = new Size(150, 23);
            this.OpenMemMapBtn.TabIndex = 1;
            this.OpenMemMapBtn.Text = CLanguageSupport._G("OpenMemMap");
            this.OpenMemMapBtn.UseVisualStyleBackColor = true;
            this.OpenMemMapBtn.Click += new EventHandler(this.OpenMemMapBtn_Click);
            // 
            // SaveAsBtn
            // 
            this.SaveAsBtn.ForeColor = Color.Black;
            this.SaveAsBtn.Location = new Point(428, 180);
            this.SaveAsBtn.Name = "SaveAsBtn";
            this.SaveAsBtn.Size =new Size(150, 23);
            this.SaveAsBtn.TabIndex = 1;
            this.SaveAsBtn.Text = CLanguageSupport._G("SaveAs");
            this.SaveAsBtn.UseVisualStyleBackColor = true;
            this.SaveAsBtn.Click += new EventHandler(this.SaveAsBtn_Click);
            // 
            // ChangeSectionDataBtn
            // 
            this.ChangeSectionDataBtn.ForeColor = Color.Black;
            this.ChangeSectionDataBtn.Location = new Point(425, 52);
            this.ChangeSectionDataBtn.Name = "ChangeSectionDataBtn";
            this.ChangeSectionDataBtn.Size =new Size(150, 23);
            this.ChangeSectionDataBtn.TabIndex = 1;
            this.ChangeSectionDataBtn.Text = CLanguageSupport._G("ChangeSectionData");
            this.ChangeSectionDataBtn.UseVisualStyleBackColor = true;
            this.ChangeSectionDataBtn.Click += new EventHandler(this.ChangeSectionData_Click);
            // 
            // TotalSizeMemMapText
            // 
            this.TotalSizeMemMapText.AutoSize = true;
            this.TotalSizeMemMapText.Location = new Point(448, 275);
            this.TotalSizeMemMapText.Name = "TotalSizeMemMapText";
            this.TotalSizeMemMapText.Size = new Size(115, 13);
            this.TotalSizeMemMapText.TabIndex = 2;
            this.TotalSizeMemMapText.Text = CLanguageSupport._G("TotalMemMapSize");
            // 
            // TotalMapSizeLabel
            // 
            this.TotalMapSizeLabel.AutoSize = true;
            this.TotalMapSizeLabel.Location = new Point(517, 297);
            this.TotalMapSizeLabel.Name = "TotalMapSizeLabel";
            this.TotalMapSizeLabel.Size = new Size(13, 13);
            this.TotalMapSizeLabel.TabIndex = 2;
            this.TotalMapSizeLabel.Text = "0";
            this.TotalMapSizeLabel.TextAlign = ContentAlignment.MiddleRight;
            this.TotalMapSizeLabel.Click += new EventHandler(this.label2_Click);
            // 
            // KbLabel1
            // 
            this.KbLabel1.AutoSize = true;
            this.KbLabel1.Location = new Point(558, 297);
            this.KbLabel1.Name = "KbLabel1";
            this.KbLabel1.Size = new Size(20, 13);
            this.KbLabel1.TabIndex = 2;
            this.KbLabel1.Text = CLanguageSupport._G("Kb");
            this.KbLabel1.Click += new EventHandler(this.label2_Click);
            // 
            // MomentarySizeText
            // 
            this.MomentarySizeText.AutoSize = true;
            this.MomentarySizeText.Location = new Point(434, 321);
            this.MomentarySizeText.Name = "MomentarySizeText";
            this.MomentarySizeText.Size = new Size(144, 13);
            this.MomentarySizeText.TabIndex = 2;
            this.MomentarySizeText.Text = CLanguageSupport._G("MomentaryMemMapSize");
            // 
            // MomentaryMemMapSizeLabel
            // 
            this.MomentaryMemMapSizeLabel.AutoSize = true;
            this.MomentaryMemMapSizeLabel.Location = new Point(517, 343);
            this.MomentaryMemMapSizeLabel.Name = "MomentaryMemMapSizeLabel";
            this.MomentaryMemMapSizeLabel.Size = new Size(13, 13);
            this.MomentaryMemMapSizeLabel.TabIndex = 2;
            this.MomentaryMemMapSizeLabel.Text = "0";
            this.MomentaryMemMapSizeLabel.TextAlign =ContentAlignment.MiddleRight;
            this.MomentaryMemMapSizeLabel.Click += new EventHandler(this.label2_Click);
            // 
            // KbLabel2
            // 
            this.KbLabel2.AutoSize = true;
            this.KbLabel2.Location = new Point(558, 343);
            this.KbLabel2.Name = "KbLabel2";
            this.KbLabel2.Size = new Size(20, 13);
            this.KbLabel2.TabIndex = 2;
            this.KbLabel2.Text = CLanguageSupport._G("Kb");
            this.KbLabel2.Click += new EventHandler(this.label2_Click);
            // 
            // SaveToProjectBtn
            // 
            this.SaveToProjectBtn.ForeColor = Color.Black;
            this.SaveToProjectBtn.Location = new Point(428, 209);
            this.SaveToProjectBtn.Name = "SaveToProjectBtn";
            this.SaveToProjectBtn.Size = new Size(150, 23);
            this.SaveToProjectBtn.TabIndex = 1;
            this.SaveToProjectBtn.Text = CLanguageSupport._G("LoadAtProject");
            this.SaveToProjectBtn.UseVisualStyleBackColor = true;
            this.SaveToProjectBtn.Click += new EventHandler(this.SaveToProject_Click);
            // 
            // LoadFromProjectBtn
            // 
            this.LoadFromProjectBtn.ForeColor = Color.Black;
            this.LoadFromProjectBtn.Location = new Point(428, 238);
            this.LoadFromProjectBtn.Name = "LoadFromProjectBtn";
            this.LoadFromProjectBtn.Size = new Size(150, 23);
            this.LoadFromProjectBtn.TabIndex = 1;
            this.LoadFromProjectBtn.Text = CLanguageSupport._G("LoadFromProject");
            this.LoadFromProjectBtn.UseVisualStyleBackColor = true;
            this.LoadFromProjectBtn.Click += new EventHandler(this.LoadFromProject_Click);
            // 
            // MemMapEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.RoyalBlue;
            this.ClientSize = new Size(587, 419);
            this.Controls.Add(this.KbLabel2);
            this.Controls.Add(this.KbLabel1);
            this.Controls.Add(this.MomentaryMemMapSizeLabel);
            this.Controls.Add(this.TotalMapSizeLabel);
            this.Controls.Add(this.MomentarySizeText);
            this.Controls.Add(this.TotalSizeMemMapText);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.OkBtn);
            this.Controls.Add(this.LoadFromProjectBtn);
            this.Controls.Add(this.SaveToProjectBtn);
            this.Controls.Add(this.SaveAsBtn);
            this.Controls.Add(this.OpenMemMapBtn);
            this.Controls.Add(this.ChangeSectionDataBtn);
            this.Controls.Add(this.RemoveSectionBtn);
            this.Controls.Add(this.InsertSectionBtn);
            this.Controls.Add(this.AddSectionBtn);
            this.Controls.Add(this.SectionsList);
            this.ForeColor = Color.White;
            this.Name = "MemMapEditForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = CLanguageSupport._G("MemMapEditingText");
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
		#endregion
	}
}

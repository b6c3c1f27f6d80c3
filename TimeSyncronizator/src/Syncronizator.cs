/*
 * Plugs into the SCADA host as an external object: it adds a toolbar button and a repeating timer,
 * both wired to the same handler, and offers a settings control as its adjustment page.
 * InitInstance creates the button, settings control and timer, then loads syncronize.cfg, and
 * loading ends by starting the timer if the settings allow it. PostInitialize puts the button on a
 * docked bar found by GUID. Applying settings in the control restarts the timer and rewrites the
 * file, and ExitInstance saves once more, then detaches from and disposes the settings control.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Resources;
using System.ComponentModel;

using GarraLio;
using DalreVia;
using SCADATools;

namespace TimeSyncronizator
{
	public class Syncronizator:ExternalObject
	{
		#region Properties
		protected DockedControlButton _SyncButton = null;
		private SyncronizatorSettings _Settings=null;
		protected Timer _SyncronizeTimer=null;
		#endregion

        private CSCADAApp App
        {
            get { return (CSCADAApp)CWinApp.App; }
        }
        public Syncronizator()
		{
		}
		
		public override Guid GetGuid()
		{
			return new Guid("7aae4b8c-6926-465b-8194-11e83afc6271");
		}
		public override string GetName()
		{
			return "Синхронизатор времени";
		}
		public override System.Drawing.Image GetImage()
		{
			return null;
		}


		#region InitialExit
		public override bool InitInstance()
		{

			ComponentResourceManager sysres = new ComponentResourceManager(typeof(SyncronizatorSettings));
			// The icon is read from the resources of SyncronizatorSettings, not of this class,
			// under the key "$this.clock".
			System.Drawing.Image btnIcon=((Icon)(sysres.GetObject("$this.clock"))).ToBitmap();
			
			_SyncButton=new DockedControlButton("","Синхронизация времени",btnIcon,0);
			_SyncButton.Click+=new EventHandler(this.OnSyncronizeClick);
			_SyncButton.Enabled=true;


			_Settings = new SyncronizatorSettings();
			_Settings.OnApplySettings+=new OnApplySettingsDelegate(_Settings_OnApplySettings);
			
			_SyncronizeTimer = new Timer();
			// Timer ticks run the same handler as a button click, so periodic and manual runs
			// share one path.
			_SyncronizeTimer.Tick+=new EventHandler(OnSyncronizeClick);
			// Must come after the settings control and timer exist, because loading writes into
			// the settings and ends with ApplySettings, which uses the timer.
			LoadFromFile();
			
			return true;
		}

		private void _Settings_OnApplySettings()
		{
			ApplySettings();
		    SaveToFile();
		}

		private void ApplySettings()
		{
			// Stopping first lets a new interval or a disabled flag take effect; the timer only
			// restarts for a positive minute count with syncing enabled, so the -1 set on a parse
			// failure keeps it stopped.
			_SyncronizeTimer.Stop();
			if((_Settings.UpdateMinuteTime>0) && _Settings.IsSyncronizeEnabled)
			{
				// Minutes to milliseconds: 60 minutes gives 60 * 60000 = 3,600,000 ms.
				_SyncronizeTimer.Interval = (int)(_Settings.UpdateMinuteTime*60000);
				_SyncronizeTimer.Start();
			}
		}






		public override bool PostInitialize()
		{
			DockedControl topBar=App.MainWnd.GetDockedControlByGuid(new Guid("5CD8D2FE-F86D-4d15-84D9-2C4BFCFFDD21")) as DockedControl;
			// If no docked control has that GUID, the button is simply not shown.
			if(topBar!=null) {
				topBar.Add(new DockedControlButton[] { _SyncButton });
			}
		    return base.PostInitialize();
		}

		public override void ExitInstance()
		{
            SaveToFile();

			// Removal works with a new delegate instance because delegates compare equal by target
			// and method.
			_Settings.OnApplySettings-=new OnApplySettingsDelegate(_Settings_OnApplySettings);
			_Settings.Dispose();

		}
		#endregion


		#region Events
		private void OnSyncronizeClick(Object sender,EventArgs ea)
		{
		}
		
		#endregion

		#region PropertyMethods
		public override Control GetAdjustmentControl()
		{
			return _Settings;
		}
		public override string GetAdjustmentNodeName()
		{
			return "Синхронизация времени";
		}

		#endregion

		#region Private
        private CDirectoryManager DirMan
        {
            get
            {
                return App.DirectoryManager;
            }
        }
        /// <summary>
        /// Загружаем нужные параметры из файла
        /// </summary>
        protected void LoadFromFile()
        {
            string sFileName = DirMan.FilePath("GeneralConfigDir", @"syncronize.cfg");

            // With no file, the defaults of 60 minutes and enabled are written and also set on the
            // control; any write error is ignored.
            if (!File.Exists(sFileName))
            {
                try
                {
                    using (StreamWriter sw = File.CreateText(sFileName))
                    {
                        string s = "SYNCTIME=" + "60";
                        sw.WriteLine(s);

                        s = "ISSYNCENABLE=" + "1";
                        sw.WriteLine(s);

                        _Settings.UpdateMinuteTime = 60;
						_Settings.IsSyncronizeEnabled = true;
                    }
                }
                catch
                {
                }
            }
            else
            {
                try
                {
                    using (StreamReader sr = new StreamReader(sFileName))
                    {
                        string s1 = "";
                        string s2 = "";
                        while ((s1 = sr.ReadLine()) != null)
                        {
                            // The key is written back into s1 and the value into s2, and both are
                            // then matched against the known keys.
                            CSCADAApp.GetSParams(s1, out s1, out s2);
                            if (s1 == "SYNCTIME")
                            {
                                try
                                {
                                    _Settings.UpdateMinuteTime = int.Parse(s2);
                                }
                                catch
                                {
                                    // A non-numeric SYNCTIME stores -1 and shows an error, which
                                    // leaves the timer off.
                                    _Settings.UpdateMinuteTime = -1;
                                    MessageBox.Show("Не могу прочитать файл syncronize.cfg!", "Ошибка чтения", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                            if (s1 == "ISSYNCENABLE")
                            {
                                // Values other than "1" or "0" leave the flag as it was.
                                if (s2 == "1")
                                    _Settings.IsSyncronizeEnabled = true;
                                if (s2 == "0")
                                    _Settings.IsSyncronizeEnabled = false;
                            }
                        }
                    }
                }
                catch
                {
                }
            }

			// Runs after both the create and read branches, even if they failed.
			ApplySettings(); //включим таймер при необходимости.
        }
        /// <summary>
        /// Сохраняем нужные параметры в файл
        /// </summary>
        protected void SaveToFile()
        {
            string sFileName = DirMan.FilePath("GeneralConfigDir", @"syncronize.cfg");
            try
            {
                // CreateText replaces the whole file, and the two lines are written in the same
                // format that LoadFromFile reads.
                using (StreamWriter sw = File.CreateText(sFileName))
                {
                    string s = "SYNCTIME=" + _Settings.UpdateMinuteTime.ToString();
                    sw.WriteLine(s);
                    if (_Settings.IsSyncronizeEnabled)
                        s = "ISSYNCENABLE=1";
                    else s = "ISSYNCENABLE=0";

                    sw.WriteLine(s);
                }
            }
            catch
            {
            }
        }
		#endregion

	}
	/// <summary>
	/// Parameterless signature for the settings control's OnApplySettings event.
	/// </summary>
	public delegate void OnApplySettingsDelegate();

}

/*
 * Records trends for memory-map sections in the SCADA host as an external object: it adds a
 * toolbar button that opens the trends dialog and registers its settings, whose section-change
 * callback lands in OnSectionChanged. StartingDetect watches the first UInt16 of the changed
 * section; a change to a non-zero value starts a run, and a change to zero ends it and closes
 * every item's stream. Only during a run does each matching item get a time/value pair added to
 * its buffer. A 10-second timer writes the buffers out, one .gr2d file per item named after the
 * run's start time, with a header when the file is new. PostInitialize adds the button that
 * InitInstance creates, so InitInstance has to run first.
 */
using System;
using System.Windows.Forms;
using DalreVia;
using System.Drawing;
using GarraLio;
using SCADATools;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;

namespace ExternalGraphicsManager
{
    class GraphicsManagerEnvironment : ExternalObject
    {
        
        /// <summary>
        /// Started in the constructor, before _Settings exists, so TryToFlushData returns early
        /// until PostInitialize has made the settings.
        /// </summary>
        protected Timer _DataFlushTimer;
        protected Timer _DataEmulationTimer;
        protected DockedControlButton _GrManagerButton;
        
        /// <summary>
        /// Stamped when a run starts and used to build every output file name, so each item's
        /// points for one run go to one file.
        /// </summary>
        private DateTime _StartingTime;
        /// <summary>
        /// Last start value seen; each new reading is compared with it to find the start and stop
        /// edges.
        /// </summary>
        private UInt16 _OldValueOfStarting;
        private Boolean _bStartWasDetected;
        private Boolean _bStartWasStopped;
        /// <summary>
        /// True while OnSectionChanged fills buffers; a flush tick that sees it set does nothing
        /// and waits for the next tick.
        /// </summary>
        private Boolean _bDataInProgress;
        
        public ExternalGraphicsManagerSettings _Settings;

        /// <summary>
        /// Read again on every access; the host application object is cast to the SCADA application
        /// type.
        /// </summary>
        private CSCADAApp App
        {
            get { return (CSCADAApp)CWinApp.App; }
        }

        private CDirectoryManager DirectoryManager
        {
            get { return ((CWinApp)App).DirectoryManager; }
        }

        private FXMemoryMap MemoryMap
        {
            get { return App.MemoryMap; }
        }
        
        double _ScaleValue = 1;

        public GraphicsManagerEnvironment()
        {
            // инициветъ таймер
            _DataFlushTimer = new Timer();
            // подключить читалку
            _DataFlushTimer.Tick += new EventHandler(TryToFlushData);
            // частота опроса 10s
            _DataFlushTimer.Interval = 10000;
            // стартовать запись
            _DataFlushTimer.Start();
        }


        /// <summary>
        /// Fills 256 pairs: each pair is the index byte followed by a random value scaled below
        /// 1000 and narrowed to a byte.
        /// </summary>
        private void EmulateData(Object o, EventArgs ea)
        {
            // сгенерировать 512 случайных байт
            Random r = new Random();
            // save to buffer
            Byte[] RandomData = new Byte[512];
            for (Int32 i = 0; i < 256; i++)
            {
                RandomData[i * 2] = (byte)i;
                RandomData[i * 2 + 1] = (byte)(1000 * r.NextDouble());
            }
        }

        public override Guid GetGuid()
        {
            // Returns the same constant GUID on every call.
            return new Guid("fdcadd3e-46cd-4f5f-b4e6-07804238438f");
        }

        public override String GetName()
        {
            // The name is looked up through CLanguageSupport with the key "TrendsManager".
            return CLanguageSupport._G("TrendsManager");
        }

        public override Image GetImage()
        {
            return null;
        }

        public override Boolean InitInstance()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GraphicsManagerForm));
            // получить путь
            Image im = null;
            // A missing or unreadable icon file throws here; the exception is swallowed, and the
            // button is then built with a null image.
            try
            {
                im = new Bitmap(DirectoryManager.FilePath("PicturesDir", "graphics.ico"));
            }
            catch
            {
            }
            _GrManagerButton = new DockedControlButton("", CLanguageSupport._G("TrendsManager"),im, 0);
            _GrManagerButton.Click += new EventHandler(OnShowGraphicsManager);
            _GrManagerButton.Enabled = true;
            return true;
        }

        protected void OnUserChanged(String s, Int32 access)
        {
        }


        protected void OnShowGraphicsManager(Object sender, EventArgs ea)
        {
            GraphicsManagerForm f = new GraphicsManagerForm();
            // Modal: the call blocks until the dialog is closed.
            f.ShowDialog();
        }

        /// <summary>
        /// Trace of readings 0, 5, 5, 0: the first 5 differs from the old 0 and is non-zero, so a
        /// start is recorded with the current time; the second 5 matches and nothing happens; the 0
        /// marks the stop and closes the streams. A change from 5 to 7 also counts as a start and
        /// resets _StartingTime.
        /// </summary>
        private void StartingDetect(Int32 SectionIndex)
        {

            if ((_Settings == null) || (_Settings.ManagerGraphicMap == null))
                return;

            UInt16 StartingValue = MemoryMap.GetUInt16(SectionIndex, 0);

            if ((_OldValueOfStarting != StartingValue) && (StartingValue != 0))
            {
                // определили START процесса
                _bStartWasDetected = true;
                _OldValueOfStarting = StartingValue;
                _StartingTime = DateTime.Now;
                _bStartWasStopped = false;
                return;
            }

            if ((_OldValueOfStarting != StartingValue) && (StartingValue == 0))
            {
                // определили СТОП процесса
                _bStartWasDetected = false;
                _OldValueOfStarting = 0;
                _bStartWasStopped = true;

                String ItemKey;
                ExternalGraphicsManagerSettings.OneGraphicManagerDataStruct Item;

                foreach (DictionaryEntry de in _Settings.ManagerGraphicMap)
                {
                    ItemKey = de.Key as String;
                    // Looks the item up again by its key, giving the same object as de.Value.
                    Item = _Settings.ManagerGraphicMap[ItemKey] as ExternalGraphicsManagerSettings.OneGraphicManagerDataStruct;
                    Item.FlushAndCloseStream();
                }

                return;
            }
        }
        
        private void OnSectionChanged(Int32 SectionIndex)
        {

            // Detection runs first, so the reading that starts a run already gets a point, while
            // the reading that stops it does not.
            StartingDetect(SectionIndex);
            if (_bStartWasDetected == false)
                return;

            _bDataInProgress = true;

            // The section's trend gets one point: the time (ms since 2000) and the section's first UInt16.
            foreach (DictionaryEntry de in _Settings.ManagerGraphicMap)
            {
                // Keys are section names; only the entries whose name resolves to the changed
                // section's index get a point.
                if (MemoryMap.GetSectionIndex(de.Key as String) != SectionIndex)
                    continue;
                ExternalGraphicsManagerSettings.OneGraphicManagerDataStruct Item = de.Value as ExternalGraphicsManagerSettings.OneGraphicManagerDataStruct;
                Item._DataBuffer.Add(App.Date2Milliseconds(DateTime.Now));
                Item._DataBuffer.Add(MemoryMap.GetUInt16(SectionIndex, 0));
            }

            _bDataInProgress = false;
        }

        /// <summary>
        /// Timer handler, run every 10 s; it skips the tick while buffers are being filled, or when
        /// no settings or map exist yet.
        /// </summary>
        private void TryToFlushData(Object sender, EventArgs ea)
        {

            if (_bDataInProgress)
                return;

            if (_Settings == null)
                return;

            if (_Settings.ManagerGraphicMap == null)
                return;

            String ItemKey;
            ExternalGraphicsManagerSettings.OneGraphicManagerDataStruct Item;

            foreach (DictionaryEntry de in _Settings.ManagerGraphicMap)
            {

                ItemKey = de.Key as String;
                Item = _Settings.ManagerGraphicMap[ItemKey] as ExternalGraphicsManagerSettings.OneGraphicManagerDataStruct;

                // сбросить на диск информацию если она приведена
                if (Item._DataBuffer.Count != 0)
                {

                    // посмотреть файл ли открыт? если файл не открыт то открыть, иначе использовать
                    if (Item._FileSaveStream == null)
                    {
                        // Only month and day are zero-padded: a start at 9:05:03 gives
                        // "..._9h5m3s_" followed by the item's file name.
                        String strGraphFile = DirectoryManager.FilePath("GraphDir", _StartingTime.Year.ToString() +
                            _StartingTime.Month.ToString("00") +
                            _StartingTime.Day.ToString("00") + "_" +
                            _StartingTime.Hour.ToString() + "h" +
                            _StartingTime.Minute.ToString() + "m" +
                            _StartingTime.Second.ToString() + "s_" +
                            Item._FileName + ".gr2d");
                        // After Apply the run's file exists already: its points stay and the new
                        // ones are appended after them, under the header written first.
                        Boolean bAppend = File.Exists(strGraphFile);
                        // With bAppend true, the StreamWriter keeps the existing content and
                        // writes after it.
                        Item._FileSaveStream = new StreamWriter(strGraphFile, bAppend);
                        if (!bAppend)
                        {
                            // записать Хэдэр
                            Item._FileSaveStream.WriteLine("#DateTime=" + _StartingTime.ToShortDateString() + "_" + _StartingTime.ToShortTimeString());
                            // ToString uses the current culture, so the decimal separator in the
                            // header follows the machine's locale, like the date and time above.
                            Double dVersion = 0.8;
                            Item._FileSaveStream.WriteLine("#Version=" + dVersion.ToString());
                            Item._FileSaveStream.WriteLine("#Rights=Copyrights: All Rights Reserved by Jon Sample, 2006 (C) ");
                            Item._FileSaveStream.WriteLine("#Title=" + Item._FileName);
                            Item._FileSaveStream.WriteLine("#XAxis=" + Item._XAxisName);
                            Item._FileSaveStream.WriteLine("#YAxis=" + Item._YAxisName);
                            Item._FileSaveStream.WriteLine("#ScaleValue="+Item._ScaleValue);
                        }

                    }

                    // Runs for each item with buffered data, whether its stream was opened just
                    // now or left open from an earlier tick.
                    Item.FlushData();

                }
            }
        }

        public override Boolean PostInitialize()
        {

            App.DBManager.UserChanged += new MainDataBase.UserChangedDelegate(OnUserChanged);

            // The button is added only if a docked control with this GUID is found; otherwise it
            // is never shown.
            DockedControl dc = ((CWinApp)App).MainWnd.GetDockedControlByGuid(new Guid("5cd8d2fe-f86d-4d15-84d9-2c4bfcffdd21")) as DockedControl;
            if (dc != null)
                dc.Add(new DockedControlButton[] { _GrManagerButton });

            // The settings get OnSectionChanged as their callback, which starts the recording
            // path.
            _Settings = new ExternalGraphicsManagerSettings(OnSectionChanged);

            App.AdjustmentsManager.AddNodeItem(CLanguageSupport._G("TrendsManagerSettings"), CLanguageSupport._G("TrendsManager"), _Settings);

            return base.PostInitialize();
        }

        public override void ExitInstance()
        {
            // Delegate removal matches on target and method, so this new instance removes the
            // handler added in PostInitialize.
            App.DBManager.UserChanged -= new MainDataBase.UserChangedDelegate(OnUserChanged);
            // The settings exist only after PostInitialize, hence the null check.
            if (_Settings != null)
                _Settings.Dispose();
        }
    }
}

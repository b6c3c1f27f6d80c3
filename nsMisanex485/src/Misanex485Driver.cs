using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using DalreVia;
using GarraLio;
using SCADATools;

namespace nsMisanex485
{
	/// <summary>
	/// Summary description for Misanex485Driver.
	/// </summary>
	public class Misanex485Driver:DriverObject
	{
		/// <summary>
		/// Driver plug-in entry object. The toolbar is built on the UI thread in InitInstance, and
		/// the core worker thread is started by Create and stopped by Destroy.
		/// </summary>
		public Misanex485Driver()
		{
            System.Console.WriteLine("");
		} //Constructor

        private CSCADAApp App
        {
            get { return (CSCADAApp)CWinApp.App; }
        }

		//**************************************************************************
		public override bool Update()
		{
			return true;
		}

        /// <summary>
        /// Destroy sets Terminate, waits about half a second, then aborts the worker and disposes
        /// the toolbar. The toolbar is built again for the current user, and Create then builds a
        /// new core and thread on the last stored path.
        /// </summary>
        public void RestartCore()
        {
            Destroy();
            InitToolbar();
            ToolBarReInit(App.DBManager.GetAccessLevel(App.DBManager.GetCurrentUserNick()));
            Create(_DirectoryPath);
        }

        /// <summary>
        /// Runs on the UI thread. The toolbar must exist before Create, because the core
        /// constructor adds channel buttons to AdjustmentsBar.
        /// </summary>
        public override bool InitInstance() // Вызов функции инициализации, 
        {	                               // работающей в рамках главного потока (тот, который отображает окна и UI)
            InitToolbar();

            // Create blocks until the worker thread is alive and the core reports IsInitialized.
            Create(Path);

            Thread.Sleep(100);
            return true;
        }

        public override bool PostInitialize()
        {
            // The handler is subscribed here rather than in InitInstance. ExitInstance removes it
            // again with an equal delegate.
            App.DBManager.UserChanged += new MainDataBase.UserChangedDelegate(OnUserChanged);
            return true;
        }

        public override void ExitInstance() //
        {
            try
            {
                // Unsubscribing should not stop shutdown, so any exception is swallowed and
                // Destroy still runs.
                App.DBManager.UserChanged -= new MainDataBase.UserChangedDelegate(OnUserChanged);
            }
            catch
            { }

            Destroy();
        }

        public override Guid GetGuid()
        {
            // Fixed identity of this driver. Changing it makes the host treat the driver as a
            // different plug-in.
            return new Guid("50df2bcd-31b5-483b-8b8c-22948045726c");
        }

        public override string GetName()
        {
            return "Драйвер связи с Misanex485a";
        }

        public override Image GetImage()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( Form1 ) );
            return ((System.Drawing.Icon)(resources.GetObject("$this.Icon"))).ToBitmap();
        }

        protected void OnUserChanged(string s, int access)
        {
            ToolBarReInit(access);
        }

        private void InitToolbar()
        {
            _AdjBar = new DockedControl();
            _AdjBar.BackColor = Color.RoyalBlue;
            _AdjBar.ForeColor = Color.White;

            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( Form1 ) );
            System.Drawing.Image image = ((System.Drawing.Icon)(resources.GetObject("$this.Icon"))).ToBitmap();
            // Both buttons are given id 0 and the same tooltip. They differ only by icon and
            // handler.
            _RunSPKBtn = new DockedControlButton ("",  // надпись на кнопке
                "Настройки канала связи SCADA системы (режим Slave)", // текст подсказки
                image,                                                 // иконка
                0                                                      // id
                );
            _RunSPKBtn.Click += new EventHandler(OnRunSPK);         // регистрация обработчика поьзовательских событий на нажатие кнопки _RunSPKBtn


            resources = new System.ComponentModel.ComponentResourceManager( typeof( PortSettingsForm ) );
            image = ((System.Drawing.Icon)(resources.GetObject("$this.Icon"))).ToBitmap();
            _COMSettings = new DockedControlButton ("",  // надпись на кнопке
                "Настройки канала связи SCADA системы (режим Slave)", // текст подсказки
                image,                                                 // иконка
                0                                                      // id
                );
            _COMSettings.Click += new EventHandler(OnCOMSettings);  // регистрация обработчика поьзовательских событий на нажатие кнопки _COMSettings

            _AdjBar.Add (new DockedControlButton [] {_RunSPKBtn, _COMSettings});
            App.MainWnd.AddControl2ToolStripContainer(_AdjBar, enmDockSite.Bottom, new Guid("0d3ef8ee-db9b-43ae-b376-664199f8063a"));
        }

        // permation - номер пермиссии текущего пользователя. ее описание можно найти в DataBase\Permissions
        private void ToolBarReInit(int access)
        {
            // Only access levels 0 and 1 enable the buttons. Every other value, including negative
            // ones, disables them.
            if (access == 0 || access == 1) // 0 соответствует Установлен, 1 соответствует Наладчик
            {
                // расширяем права доступа 
                _RunSPKBtn.Enabled = true;
                _COMSettings.Enabled = true;
                return;
            }

            // сужаем права доступа 
            _RunSPKBtn.Enabled = false;
            _COMSettings.Enabled = false;
        }

        /// <summary>
        /// функция инициализации
        /// </summary>
        /// <param name="path"></param>
        public void Create(string path)
        {
            // The path is stored first so that RestartCore can call Create again with it after
            // Destroy.
            _DirectoryPath = path;

            // Создание нового DrvCore указывает, что с этого момента "запоминающая" 
            // основную функциональность драйвера, часть будет доступна для дальнейшего использования
            DrvCore = new Misanex485DriverCore(this); // передаем this, чтобы у DrvCore появилась ссылка
                                                   // на родительский компонент драйвера и можно было отображать окна и пр
            DrvCore.Create(); // инициализация объекта, у которого есть функция приема и передачи

            // запускаем функцию приема и передачи информации в дополнительном потоке
            DrvCore._DirectoryPath = path;
            // Receive loops until Terminate is set. Channels are polled only on this thread.
            DrvCoreThread = new Thread(new ThreadStart(DrvCore.Receive));
            DrvCoreThread.Start();
            while (DrvCoreThread.IsAlive == false);   // ожидать запуска потока

            // ожидаем завершения загрузки драйвера
            while (DrvCore.IsInitialized == false);

            DrvCoreThread.Priority = System.Threading.ThreadPriority.Normal;
        }

        protected void OnRunSPK(object sender, EventArgs ea)
        {
            ShowForm();
        }

        protected void OnCOMSettings(object sender, EventArgs ea)
        {
            PortSettings();
        }

        public void ShowForm()
        {
            // The form is rebuilt after the user closes it, since a closed form is disposed and
            // cannot be shown again.
            if (( TestForm == null ) || TestForm.IsDisposed)
            {
                TestForm = new Form1(DrvCore);
            }

            TestForm.Show();
        }

        public void PortSettings()
        {
        }

		public void Destroy()
		{
			// The thread is null only before the first Create. After Destroy the field keeps the
			// old thread, so a repeated Destroy aborts the dead thread again.
			if ( DrvCoreThread != null )
			{
				DrvCore.Terminate = true;
				int startTime = System.Environment.TickCount;
				while (System.Environment.TickCount - startTime < 500);
				DrvCoreThread.Abort();
			}

			// This throws if InitToolbar never ran, because _AdjBar would then be null.
			_AdjBar.Dispose();
		}

		protected string     _DirectoryPath;
		protected DockedControl _AdjBar;

		protected DockedControlButton _RunSPKBtn;   // указатель на кнопку SPK. 
		protected DockedControlButton _COMSettings; // указатель на кнопку Settings. 

		public Misanex485DriverCore DrvCore; // объект, подпрограмма Receive() которого будет запущена в дополнительном потоке
		private Form TestForm;
		private Thread     DrvCoreThread;

		/// <summary>
		/// Получает панель инструментов драйвера
		/// </summary>
		public DockedControl AdjustmentsBar
		{
			get
			{
				return _AdjBar;
			}
		}
	} // End class Misanex485Driver
} // End of namespace nsMisanex485

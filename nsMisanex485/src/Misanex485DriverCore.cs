using System;
using System.Threading;
using System.Windows.Forms;
using SCADATools;

namespace nsMisanex485
{
	/// <summary>
	/// Owns the channel manager and the poll loop that runs on the driver's worker thread.
	/// </summary>
	public class Misanex485DriverCore
	{
        public Misanex485DriverCore(Misanex485Driver ref2DrvComponent)
		{
            // The slave channel is added before the master, so each Receive pass polls them in that
            // order.
            ModbusMainSlaveChannel slaveChannel = new ModbusMainSlaveChannel();
            ModbusMainMasterChannel masterChannel = new ModbusMainMasterChannel();
            slaveChannel.InitInstance(_CM);
            masterChannel.InitInstance(_CM);
            _CM.AddChannel(slaveChannel);
            _CM.AddChannel(masterChannel);

            GarraLio.DockedControlButton slaveButton = slaveChannel.GetAdjustmentButton();
            GarraLio.DockedControlButton masterButton = masterChannel.GetAdjustmentButton();
            // Channels without an adjustment button return null and add nothing. This needs the
            // parent's toolbar to already exist.
            if (slaveButton != null) ref2DrvComponent.AdjustmentsBar.Add(new GarraLio.DockedControlButton[] {slaveButton} ) ;
            if (masterButton != null) ref2DrvComponent.AdjustmentsBar.Add(new GarraLio.DockedControlButton[] {masterButton} ) ;
		}

        private void WatchConnectionTimerTick(object sender, EventArgs e)
        {
            // Messages 22 and 23 are logged only on a state change, not on every tick.
            // IsActiveConnection is then cleared, so something must set it again before the next
            // tick, or the link counts as lost.
            if (IsActiveConnection == true)
            {
                if (ConnectionWasLost == true)
                    App.AddMessage( 22, System.DateTime.Now);

                ConnectionWasLost = false;
            }
            else
            {
                if (ConnectionWasLost == false)
                    App.AddMessage( 23, System.DateTime.Now);

                ConnectionWasLost = true;
            }

            IsActiveConnection = false;
        }

        // ожидаем завершения загрузки драйвера
        public bool IsInitialized
        {
            get
            {
                return _bIsInitialized;
            }
        }

        public void SetBit(string SectionName, int bit ) // младший бит Section
        {
            FXMemoryMap memoryMap = CSCADAApp.App.MemoryMap;
            // The memory map is locked across the index lookup, buffer pre-copy and bit write, so
            // other users of the map see these steps as one unit.
            System.Threading.Monitor.Enter(memoryMap);
            try
            {
                int sectionIndex = memoryMap.GetSectionIndex(SectionName);
                // The previous buffer is copied before the bit is changed.
                memoryMap.PreCopyLastDataBuffer(sectionIndex);
                memoryMap.SetBit(sectionIndex, bit, 1, true);
            }
            finally
            {
                System.Threading.Monitor.Exit(memoryMap);
            }
        }

        public void ClrBit(string SectionName, int bit ) // младший бит Section
        {
            FXMemoryMap memoryMap = CSCADAApp.App.MemoryMap;
            System.Threading.Monitor.Enter(memoryMap);
            try
            {
                int sectionIndex = memoryMap.GetSectionIndex(SectionName);
                memoryMap.PreCopyLastDataBuffer(sectionIndex);
                memoryMap.SetBit(sectionIndex, bit, 0, true);
            }
            finally
            {
                System.Threading.Monitor.Exit(memoryMap);
            }
        }

        public void Create()
        {
            // BufferLength is 800 with the default of 100 points (8 × 100).
            BufferLength = 8 * NumberPoints2Draw;
            _ref2Parent   = (CSCADAApp)DalreVia.CWinApp.App;

            // Setting this flag releases the spin-wait in Misanex485Driver.Create.
            _bIsInitialized = true;
        }

        /// <summary>
        /// Признак что подпрограмма, выполняющая загрузку - остановлена. 
        /// </summary>
        public bool Terminate   // остановлена подпрограмма, 
        {                       // выполняющая функции драйвера
            get
            {
                return _bTerminate;
            }
            set
            {
                _bTerminate = value;
            }
        }

        // этот метод компонента ТОЛЬКО выполняется драйвером в ДОПОЛНИТЕЛЬНОМ потоке
        public void Receive()
        {
            bool IsAnyChannelConfigured = false;

            // Terminate is checked only at the top of each pass. A pass already running finishes
            // its DoReceive calls first.
            while(true == true)
            {
                // The flag is reset on each pass, so a channel that becomes configured or
                // unconfigured takes effect on the next pass.
                IsAnyChannelConfigured = false;
                if (Terminate)
                    break;

                for (int i = 0; i < _CM.Channels.Count; i++)
                    IsAnyChannelConfigured = IsAnyChannelConfigured || (_CM.Channels[i] as Channel).IsConfigured();

                // When no channel is configured, the loop sleeps 500 ms per pass instead of
                // spinning. DoReceive is still called on every channel.
                if (!IsAnyChannelConfigured)
                    System.Threading.Thread.Sleep(500);

                for (int i = 0; i < _CM.Channels.Count; i++)
                    (_CM.Channels[i] as Channel).DoReceive();
            }

            // This is reached only when Terminate breaks the loop. It does not run if Abort lands
            // first.
            for (int i = 0; i < _CM.Channels.Count; i++)
                (_CM.Channels[i] as Channel).ExitInstance();
        }

        //--------

        private ChannelManager _CM = new ChannelManager();
        private System.Windows.Forms.Timer WatchConnectionTimer = new System.Windows.Forms.Timer();
        private CSCADAApp _ref2Parent;
        private bool IsActiveConnection = false;
        private bool ConnectionWasLost = false;
        private int NumberPoints2Draw = 100;
        private bool _bIsInitialized = false;	// признак того что загрузка завершена
        private int BufferLength;
        protected byte _Address;
        protected byte _Code;
        protected byte _NumData;
        public System.Threading.Timer _timer;
        public string _DirectoryPath;
        private bool _bTerminate = false;// признак что подпрограмма, выполняющая загрузку - остановлена
        private const int READ_BUFFER_SIZE = 32000;
        private const int TRANSMIT_BUFFER_SIZE = 128;

        private CSCADAApp App
        {
            get { return (CSCADAApp)DalreVia.CWinApp.App; }
        }
    }
}

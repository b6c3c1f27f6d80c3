using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using SCADATools;
using GarraLio;


namespace nsMisanex485
{
	public class ModbusMainSlaveChannel : Channel
	{
		private bool bTryInitialize = true;

		private DockedControlButton _AdjButton;

		private bool _bRunSettings;

		private byte[] ReceiveBuffer = new byte[512];

		private bool bPackageStart;

		private bool bPackage485Ready_Maybe;

		private bool bPackage485Ready_Really;

		private int PackageStady;

		protected CSCADAApp App
		{
			get
			{
				return CSCADAApp.App;
			}
		}

		public override bool IsConfigured()
		{
			return _DevStruct.DevNumber > 0;
		}

		int KolBytesFor_0x66 = 251;
		int KolBytesFor_0x70 = 251;
		int KolBytesFor_0x61 = 251;

		private byte[] USBBuf = new byte[4096];
		private byte[] RS485DataBuf = new byte[4096];
		private byte[] RS485FlagBuf = new byte[4096];
		private byte[] CANBuf = new byte[4096];
		private byte[] SettingsRS485Buf = new byte[4096];

		private byte[] TransmitBuffer;
		private int bufferIndex;
		private int numBytesToRead;

		private MISANEX485_DEVICE _DevStruct = new MISANEX485_DEVICE();

		private System.Random rnd = new System.Random();

		private byte[] Bufff = new byte[64];
		private byte[] rB = new byte[64];

		private enum enmRecieveStadies
		{
			ReadPackage = 0,
			HandlingPackage = 1
		}

		private ModbusMainSlaveChannel.enmRecieveStadies RecieveStady;

		public ModbusMainSlaveChannel()
		{
		}

		public override bool InitInstance(ChannelManager ref2CM)
		{
			base.InitInstance(ref2CM);

			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(PortSettingsForm));
			Image image = ((Icon)componentResourceManager.GetObject("$this.Icon")).ToBitmap();
			this._AdjButton = new DockedControlButton("", "Настройка SLAVE канала", image, 0u);
			this._AdjButton.Click += new EventHandler(this.OnRunSlaveSettings);

			_DevStruct.Baud = 3;
			_DevStruct.Even = 2;
			_DevStruct.StopBits = 2;
			_DevStruct.DevNumber = -1;
			// DevNumber -1 leaves the channel unconfigured until settings are applied.
			_DevStruct.WorkMode = -10;
			_DevStruct.Pause1 = 10;
			_DevStruct.Pause2 = 100; // Таймаут по приему ответа
			_DevStruct.Pause3 = 80; // Задержка перед посылкой
			_DevStruct.Pause4 = 1; // Пропуск перед посылкой

			return true;
		}
		

		protected void OnRunSlaveSettings(object sender, EventArgs ea)
		{
			this._bRunSettings = true;
		}

		/// <summary>
		/// Runs on the driver thread, where the dialog blocks receiving until closed; only OK
		/// forces the board to be reinitialized.
		/// </summary>
		protected void RunSlaveSettingsInDriverThread()
		{
			// создаем камеру настроек
			PortSettingsForm portSettingsForm = new PortSettingsForm("ModbusMainMasterChannel", _DevStruct);
			if (portSettingsForm.ShowDialog() == DialogResult.OK)
				bTryInitialize = true;
			this._bRunSettings = false;
		}

		public override DockedControlButton GetAdjustmentButton()
		{
			if (this._AdjButton != null)
			{
				return this._AdjButton;
			}
			return null;
		}

		private int CopyByType(byte[] src, int offs_src, byte[] dst, int offs_dst)
		{
			int num = 0;
			// Copies (src[offs_src] + 1) * 2 bytes including the length byte itself; a length byte
			// of 3 copies 8 bytes. Returns the next free offset in dst.
			while (num < (int)checked(src[offs_src] + 1) * 2)
			{
				checked
				{
					dst[num + offs_dst] = src[offs_src + num];
				}
				num++;
			}
			return checked(num + offs_dst);
		}


		public override void DoReceive()
		{
			try
			{

				if (_bRunSettings)
				{
					// вызываем камеру настроек в потоке драйвера
					RunSlaveSettingsInDriverThread();
					_bRunSettings = false;
				}

				// если в ручную поменяли настройки драйвера
				if (_DevStruct.SettingsHasBeenChanged) bTryInitialize = true;

				// если плата не найдена ставимся в режим подключения к плате
				if (!this.IsConfigured())
				{
					// Stays pending so the board is set up as soon as a device number above zero
					// is set.
					bTryInitialize = true;
					return;
				}

				// инициализируем плату если нужно
				if (bTryInitialize)
				{
					try
					{
						if (_DevStruct.SetupSettings() == 0)
						{
							// Cleared only when SetupSettings returns 0; any other result or an
							// exception retries on the next pass.
							bTryInitialize = false;
						}
					}
					catch
					{ }
				}
			}
			catch
			{ }
		}

		public double DateTime2Milliseconds(DateTime dt)
		{
			// Milliseconds since midnight, ignoring the date; 01:02:03.004 gives 3723004.
			double result = checked(dt.Hour * 3600000);
			result += (double)checked(dt.Minute * 60000);
			result += (double)checked(dt.Second * 1000);
			result += (double)dt.Millisecond;
			return result;
		}

		private unsafe void Transmit()
		{

			// The flag is cleared after the attempt even if the send threw, so a failed frame is
			// dropped, not retried.
			if (App.TransmitStruct.Need2Transmit == false) return;

			try
			{
				// виндовый unsafe код :-)
				fixed (byte* pBuffer = TransmitBuffer)
					MISANEX485_DEVICE.cmd485fonIni(_DevStruct.DevNumber, 100,
					true, pBuffer, 7);
			}
			catch
			{ }

			// сбрасываем флаг передачи - что уже передали
			App.TransmitStruct.Need2Transmit = false;

		}


		private void PrepareToTransmit()
		{
			// если нужно передавать, формируем сообщение для передачи
			if (App.TransmitStruct.Need2Transmit)
			{
				// буфер передачи, создаем его если нужно
				if (TransmitBuffer == null) TransmitBuffer = new byte[8];

				TransmitBuffer[0] = App.TransmitStruct.Address;
				// Parameter address is doubled and sent low byte first, then the value high byte
				// first. Address 0x123 becomes 0x246, giving bytes 0x46, 0x02.
				int addr_hex = checked(App.TransmitStruct.ParamAddress * 2);
				// The command code is sent with its top bit set. Each low byte is cut from its
				// word; only a doubled address above 16 bits makes a checked cast throw
				// OverflowException.
				TransmitBuffer[1] = checked((byte)(App.TransmitStruct.Code | 0x80));
				TransmitBuffer[2] = unchecked((byte)addr_hex);
				TransmitBuffer[3] = checked((byte)(addr_hex >> 8));
				TransmitBuffer[4] = checked((byte)(App.TransmitStruct.Value >> 8));
				TransmitBuffer[5] = unchecked((byte)App.TransmitStruct.Value);

				// Checksum covers bytes 0 to 5 only and goes in byte 6, so the frame is 7 bytes,
				// matching the length passed in Transmit; byte 7 is never written.
				TransmitBuffer[6] = this.CalcCheckSum(ref TransmitBuffer, 6);
			}
		}

		/// <summary>
		/// Unused; its sum also folds the address and code in on top of the
		/// 0xC0 seed and the buffer bytes.
		/// </summary>
		private byte CalcCheckSum(ref byte[] buffer, int number, byte address, byte code)
		{
			byte result = 0xC0;
			result += address;
			result += code;

			for (int i = 0; i < number; i++)
			{
				result += buffer[i];
			}
			return result;
		}

		/// <summary>
		/// Checksum is 0xC0 plus the first number bytes, wrapping modulo 256 since byte arithmetic
		/// here is unchecked. For bytes 01 86 10 00 00 05 the sum is 0xC0 + 0xAC = 0x16C, stored as
		/// 0x6C.
		/// </summary>
		private byte CalcCheckSum(ref byte[] buffer, int number)
		{
			byte result = 0xC0;

			for (int i = 0; i < number; i++)
			{
				result += buffer[i];
			}
			return result;
		}

		private void Drop2Map(uint beginsection, byte[] buffer, int offs, int length)
		{
			CSCADAApp app = CSCADAApp.App;
			object memoryMap = app.MemoryMap;
		}
	}
}

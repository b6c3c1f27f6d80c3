using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace nsMisanex485
{
	/// <summary>
	/// Описание RS-485 прибора (порта) и обмен с ним кадрами Modbus RTU.
	/// Номер прибора сопоставляется с путем порта в Configuration/Misanex485Ports.cfg
	/// (строки "номер=путь", например "1=/dev/ttyS0"); порт открывается как файл и настраивается stty.
	/// </summary>
	public class MISANEX485_DEVICE
	{
		public delegate void FreeDeviceListChangedDelegate();
		public static event FreeDeviceListChangedDelegate FreeDeviceListChanged;

		public int DevNumber;       // номер прибора, -1 - не задан
		public int Baud;            // индекс скорости в SpeedList (0..3)
		public int Even;            // четность: 0 - нет, 2 - even, 3 - odd
		public int StopBits;        // 1 или 2
		public int Pause1;          // пауза между символами, конец кадра (мс/10)
		public int Pause2;          // таймаут ожидания ответа (мс/10)
		public int Pause3;          // задержка перед посылкой после приема (мс)
		public int Pause4;          // пропуск (тишина на линии) перед посылкой (мс)
		public int WorkMode;        // 1 - master, -10 - slave
		public bool SettingsHasBeenChanged;
		public List<int> SpeedList = new List<int>();

		private const string PortsFileName = "Misanex485Ports.cfg";
		private const int RetryPeriod = 1000;   // период повторной инициализации, мс
		private static readonly int[] Speeds = { 9600, 19200, 38400, 57600 };
		private static readonly int[] MinPauses = { 1, 1, 0, 0 };
		private static readonly int[] MaxPauses = { 10000, 100000, 10000, 10000 };
		private static List<int> _LockedDevices = new List<int>();
		private static Dictionary<int, FileStream> _Ports = new Dictionary<int, FileStream>();

		private byte[] _Rx = new byte[1024];
		private int _RxCount;
		private byte _ReqAddress;
		private byte _ReqCode;
		private int _ReqQuantity;
		private DateTime _SendTime;
		private DateTime _LastByteTime;
		private DateTime _LastAnswerTime;
		private DateTime _NextSetupTime = DateTime.MinValue;

		public MISANEX485_DEVICE()
		{
			Initialize();
		}

		public void Initialize()
		{
			DevNumber = -1;
			Baud = 3;
			Even = 0;
			StopBits = 1;
			Pause1 = 20;
			Pause2 = 2000;
			Pause3 = 10;
			Pause4 = 1;
			WorkMode = 1;
			SettingsHasBeenChanged = false;
		}

		public MISANEX485_DEVICE Clone()
		{
			MISANEX485_DEVICE d = new MISANEX485_DEVICE();
			d.CopyFrom(this);
			d.SettingsHasBeenChanged = SettingsHasBeenChanged;
			return d;
		}

		public void CopyFrom(MISANEX485_DEVICE d)
		{
			DevNumber = d.DevNumber;
			Baud = d.Baud;
			Even = d.Even;
			StopBits = d.StopBits;
			Pause1 = d.Pause1;
			Pause2 = d.Pause2;
			Pause3 = d.Pause3;
			Pause4 = d.Pause4;
			WorkMode = d.WorkMode;
			SpeedList = new List<int>(d.SpeedList);
			SettingsHasBeenChanged = true;
		}

		public bool IsEqual(MISANEX485_DEVICE d)
		{
			return DevNumber == d.DevNumber && Baud == d.Baud && Even == d.Even && StopBits == d.StopBits
				&& Pause1 == d.Pause1 && Pause2 == d.Pause2 && Pause3 == d.Pause3 && Pause4 == d.Pause4;
		}

		#region список приборов
		/// <summary>
		/// Номера приборов и пути их портов из Configuration/Misanex485Ports.cfg
		/// </summary>
		private static Dictionary<int, string> ReadPorts()
		{
			Dictionary<int, string> ports = new Dictionary<int, string>();
			try
			{
				using (StreamReader sr = new StreamReader(DalreVia.CWinApp.App.DirectoryManager.FilePath("GeneralConfigDir", PortsFileName)))
				{
					while (sr.EndOfStream == false)
					{
						string Par, Nam;
						SCADATools.CSCADAApp.GetSParams(sr.ReadLine(), out Par, out Nam);
						int n;
						if (Par != null && Int32.TryParse(Par.Trim(), out n))
							ports[n] = Nam.Trim();
					}
				}
			}
			catch
			{
			}
			return ports;
		}

		private static string PortPath(int dev)
		{
			string path;
			if (ReadPorts().TryGetValue(dev, out path) == false)
				throw new Misanex485FatalException();
			return path;
		}

		/// <summary>
		/// Незанятые (не заблокированные) приборы, перечисленные в настройке портов
		/// </summary>
		public static List<int> GetFreeDevicesList()
		{
			List<int> list = new List<int>();
			lock (_LockedDevices)
			{
				foreach (int n in ReadPorts().Keys)
					if (_LockedDevices.Contains(n) == false)
						list.Add(n);
			}
			list.Sort();
			return list;
		}

		public static bool IsDevicePresent(int dev)
		{
			string path;
			return ReadPorts().TryGetValue(dev, out path) && File.Exists(path);
		}

		public void LockDevice()
		{
			if (DevNumber <= 0)
				return;
			lock (_LockedDevices)
			{
				if (_LockedDevices.Contains(DevNumber))
					return;
				_LockedDevices.Add(DevNumber);
			}
			if (FreeDeviceListChanged != null)
				FreeDeviceListChanged();
		}

		public void UnlockDevice()
		{
			if (DevNumber <= 0)
				return;
			closeDev(DevNumber);
			lock (_LockedDevices)
			{
				if (_LockedDevices.Remove(DevNumber) == false)
					return;
			}
			if (FreeDeviceListChanged != null)
				FreeDeviceListChanged();
		}

		public void UpdateSpeedList()
		{
			if (IsDevicePresent(DevNumber) == false)
				throw new Misanex485FatalException();
			SpeedList = new List<int>(Speeds);
		}

		/// <summary>
		/// Паузы в допустимых пределах, в порядке Pause1..Pause4
		/// </summary>
		public List<int> TryToSetPauses()
		{
			int[] values = { Pause1, Pause2, Pause3, Pause4 };
			List<int> list = new List<int>();
			for (int i = 0; i < values.Length; i++)
				list.Add(Math.Min(Math.Max(values[i], MinPauses[i]), MaxPauses[i]));
			return list;
		}
		#endregion

		#region порт
		public static void closeDev(int dev)
		{
			FileStream fs;
			lock (_Ports)
			{
				if (_Ports.TryGetValue(dev, out fs) == false)
					return;
				_Ports.Remove(dev);
			}
			// поток отвалившегося порта не закрывается без ошибки - и не должен падать в финализаторе
			GC.SuppressFinalize(fs);
			try
			{
				fs.Dispose();
			}
			catch
			{
			}
		}

		private FileStream Port
		{
			get
			{
				FileStream fs;
				lock (_Ports)
					_Ports.TryGetValue(DevNumber, out fs);
				return fs;
			}
		}

		/// <summary>
		/// Открывает и настраивает порт прибора. 0 - успешно; порт, который не открывается, - Misanex485FatalException
		/// </summary>
		public int SetupSettings()
		{
			_NextSetupTime = DateTime.Now.AddMilliseconds(RetryPeriod);
			closeDev(DevNumber);
			string path = PortPath(DevNumber);
			if (File.Exists(path) == false)
				throw new Misanex485FatalException();

			string parity = Even == 2 ? "parenb -parodd" : (Even == 3 ? "parenb parodd" : "-parenb");
			string args = String.Format("-F {0} {1} cs8 {2} {3} raw -echo min 0 time 0",
				path, Speeds[Math.Min(Math.Max(Baud, 0), Speeds.Length - 1)], parity, StopBits == 2 ? "cstopb" : "-cstopb");
			try
			{
				ProcessStartInfo psi = new ProcessStartInfo("stty", args);
				psi.UseShellExecute = false;
				psi.RedirectStandardError = true;
				// pty не принимает четность и скорость - stty сообщает об этом, но порт годен
				using (Process p = Process.Start(psi))
					p.WaitForExit();
				FileStream fs = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
				lock (_Ports)
					_Ports[DevNumber] = fs;
			}
			catch
			{
				throw new Misanex485FatalException();
			}
			_RxCount = 0;
			return 0;
		}

		/// <summary>
		/// true - прошел период повторной инициализации; иначе ждет немного, чтобы цикл опроса не крутился вхолостую
		/// </summary>
		public bool WaitTimeIsUp()
		{
			if (DateTime.Now >= _NextSetupTime)
				return true;
			Thread.Sleep(10);
			return false;
		}

		public void ReinitParameters()
		{
			closeDev(DevNumber);
			_RxCount = 0;
		}

		/// <summary>
		/// Посылка кадра: выдерживает паузы, сбрасывает устаревший прием, передает len байт
		/// </summary>
		public void MTransmit(byte[] buf, int len, bool flag)
		{
			FileStream fs = Port;
			if (fs == null)
				throw new Misanex485FatalException();

			double wait = (_LastAnswerTime.AddMilliseconds(Pause3) - DateTime.Now).TotalMilliseconds;
			if (wait > 0)
				Thread.Sleep((int)wait);
			if (Pause4 > 0)
				Thread.Sleep(Pause4);
			try
			{
				while (fs.Read(_Rx, 0, _Rx.Length) > 0) ;
				fs.Write(buf, 0, len);
				fs.Flush();
			}
			catch (IOException)
			{
				throw new Misanex485NoAnswerException();
			}
			_ReqAddress = buf[0];
			_ReqCode = buf[1];
			_ReqQuantity = len >= 6 ? (buf[4] << 8 | buf[5]) : 0;
			_RxCount = 0;
			_SendTime = DateTime.Now;
			_LastByteTime = _SendTime;
		}

		/// <summary>
		/// Число байт полного ответа на последний запрос по уже принятым байтам, 0 - еще неизвестно
		/// </summary>
		private static int ExpectedLength(byte[] rx, int count)
		{
			if (count < 2)
				return 0;
			if ((rx[1] & 0x80) != 0)
				return 5;
			if (rx[1] == 3 || rx[1] == 4)
				return count < 3 ? 0 : 5 + rx[2];
			if (rx[1] == 6)
				return 8;
			return 0;
		}

		/// <summary>
		/// Принимает пришедшие байты; true - ответ принят целиком. Нет ответа за Pause2 - Misanex485NoAnswerException
		/// </summary>
		public bool MIsAnswerReady()
		{
			FileStream fs = Port;
			if (fs == null)
				throw new Misanex485NoAnswerException();
			int n;
			try
			{
				n = fs.Read(_Rx, _RxCount, _Rx.Length - _RxCount);
			}
			catch (IOException)
			{
				throw new Misanex485NoAnswerException();
			}
			DateTime now = DateTime.Now;
			if (n > 0)
			{
				_RxCount += n;
				_LastByteTime = now;
			}
			int expected = ExpectedLength(_Rx, _RxCount);
			if ((expected > 0 && _RxCount >= expected) || _RxCount == _Rx.Length
				|| (_RxCount > 0 && expected == 0 && (now - _LastByteTime).TotalMilliseconds * 10 >= Pause1))
			{
				_LastAnswerTime = now;
				return true;
			}
			if ((now - _SendTime).TotalMilliseconds * 10 >= Pause2)
			{
				_LastAnswerTime = now;
				throw new Misanex485NoAnswerException();
			}
			if (n == 0)
				Thread.Sleep(1);
			return false;
		}

		/// <summary>
		/// Отдает принятый кадр: k-й байт кадра в buf[2k], count - число байт кадра с CRC.
		/// false - кадр с ошибкой (CRC, адрес, функция, длина или ответ-исключение)
		/// </summary>
		public bool MReadAnswer(ref byte[] buf, ref int count)
		{
			int len = _RxCount;
			_RxCount = 0;
			count = len;
			for (int k = 0; k < len && 2 * k + 1 < buf.Length; k++)
			{
				buf[2 * k] = _Rx[k];
				buf[2 * k + 1] = 0;
			}
			if (len < 5 || len != ExpectedLength(_Rx, len))
				return false;
			int CRC = CalcCheckSumCRC(ref _Rx, len - 2, 0);
			if (_Rx[len - 2] != (byte)(CRC >> 8) || _Rx[len - 1] != unchecked((byte)CRC))
				return false;
			if (_Rx[0] != _ReqAddress || _Rx[1] != _ReqCode)
				return false;
			if ((_ReqCode == 3 || _ReqCode == 4) && _Rx[2] != 2 * _ReqQuantity)
				return false;
			return true;
		}

		/// <summary>
		/// CRC16 Modbus кадра buf[start .. start+len-1], байты переставлены: старший байт результата передается первым
		/// </summary>
		public static int CalcCheckSumCRC(ref byte[] buf, int len, int start)
		{
			int crc = 0xFFFF;
			for (int i = start; i < start + len; i++)
			{
				crc ^= buf[i];
				for (int b = 0; b < 8; b++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
			}
			return ((crc & 0xFF) << 8) | (crc >> 8);
		}

		/// <summary>
		/// Передача len байт из pBuf в порт прибора dev
		/// </summary>
		public static unsafe void cmd485fonIni(int dev, int timeout, bool flag, byte* pBuf, int len)
		{
			FileStream fs;
			lock (_Ports)
				_Ports.TryGetValue(dev, out fs);
			if (fs == null)
				throw new Misanex485FatalException();
			byte[] buf = new byte[len];
			for (int i = 0; i < len; i++)
				buf[i] = pBuf[i];
			fs.Write(buf, 0, len);
			fs.Flush();
		}
		#endregion
	}
}

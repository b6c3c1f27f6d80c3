using System;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using SCADATools;

namespace nsMisanex485
{
	/// <summary>
	/// Класс, реализующий работу основного MASTER канала Modbus
	/// </summary>
	public class ModbusMainMasterChannel : Channel
	{

		const int NumberPoints2Draw = 100;
		// компонент, отвечающий за запуск диалога настроек порта
		private GarraLio.DockedControlButton _AdjButton ; 

		// флаг, показывающий, что надо запустить ф-ию настроек
		private bool _bRunSettings	= false ;
		private string _SettingsFileName  = "Misanex485Master.cfg";	// имя файла настроек

		//пробная инициализация драйвера сразу после запуска
		private bool bTryInitialize = true;	

		
		private byte[]	ReceiveBuffer = new byte[51200];	// приемный буфер
		private byte[]	USBBuf = new byte[64];
		private byte[]	SelfTransmitBuf = new byte[2000];
		private int TimeWaitingAnswer = 10;
		public byte[] StCAN=new byte[352];
		private MISANEX485_DEVICE _DevStruct = new MISANEX485_DEVICE();
		private MISANEX485_DEVICE devIO = new MISANEX485_DEVICE();
		byte[] Bufff = new byte[64];
		byte[] rB = new byte[64];
        byte[] DbgBuf = new byte[255];

		// последний принятый шаг измерений и буферы графиков первого устройства
		private int StoredStep;
		private ArrayList buffers;
		private int ResetCount;
		private int index;
		// последний принятый шаг измерений и буферы графиков второго устройства
		private int StoredStep2;
		private ArrayList buffers2;
		private int ResetCount2;
		private int index2;

		private bool bPackageStart;
		private int bufferIndex;
		private enmRecieveStadies RecieveStady;
		private int Mode;
		private int _MS;
		private bool bConnectionWasLost;
		private bool IsSyncronized;

		/// <summary>
		/// Стадии обмена с устройством
		/// </summary>
		private enum enmRecieveStadies : int
		{
			MakeReqest = 0,
			ReadAnswer = 1,
			HandlingPackage = 2,
		}


		// получение текущей модели порта
		protected SCADATools.CSCADAApp App
		{
			get { return SCADATools.CSCADAApp.App ; }
		}

		public override bool IsConfigured()
		{
			return (_DevStruct.DevNumber > 0);
		}

		/// <summary>
		/// Вызывается для инициализации драйвера после загрузки и запуска.
		/// </summary>
		public override bool InitInstance(ChannelManager ref2CM)
		{			
			// вызов ф-ии базового класса
			base.InitInstance(ref2CM);

			// создание кнопки для запуска диалога настроек связи
			ComponentResourceManager rm = new ComponentResourceManager(typeof(PortSettingsForm)) ;
			Image img = ((System.Drawing.Icon)(rm.GetObject("$this.Icon"))).ToBitmap();

			// создание кнопки, которая будет показывать диалог настроек
			_AdjButton = new GarraLio.DockedControlButton("","Настройка основного MASTER канала",img, 0) ;
			_AdjButton.Click +=new EventHandler(this.OnRunMasterSettings);

			_DevStruct.Baud = 3;										// скорость по умолчанию			
			_DevStruct.Even = 0;										// четность выключена
			_DevStruct.StopBits = 2;									// 2 стоп бита

			// Defaults that apply when the settings file is missing or cannot be read. A port
			// number of -1 means the channel is not configured.
			_DevStruct.DevNumber   = -1 ;
			LoadSettings(); 

			// пробуем создать и настроить COM-порт
			_DevStruct.LockDevice();

			// настраиваем режим работы драйвера
			_DevStruct.WorkMode = 1;

			return true;
		}

		/// <summary>
		/// Вызывается для закрытия драйвера.
		/// </summary>
		public override bool ExitInstance()
		{
			// освобождаем COM-порт
			_DevStruct.UnlockDevice();

			return true;
		}	
		/// <summary>
		/// Запрос на выполнение настроек. Вызывается в UI-потоке
		/// </summary>
		protected void OnRunMasterSettings(object sender, System.EventArgs ea)
		{
			// выполнение диалога настроек в следующей итерации
			_bRunSettings = true ; 
		}

		/// <summary>
		/// Запуск диалога настроек порта.
		/// </summary>
		protected void RunMasterSettingsInDriverThread() 
		{
			// создание диалога настроек
			PortSettingsForm dialog = new PortSettingsForm("ModbusMainMasterChannel",_DevStruct);
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				// сохранение параметров
				SaveSettings();
				bTryInitialize = true;
			}
		}

		/// <summary>
		/// Возвращает кнопку для вызова диалогов настроек связи
		/// </summary>
		public override GarraLio.DockedControlButton GetAdjustmentButton()
		{
			// если на кнопку имеются ссылки, то возвращаем ее
			if (_AdjButton != null)
				return _AdjButton ;

			// иначе - возвращаем пустую ссылку
			return null ;
		}

		/// <summary>
		/// Свойство, возвращающее ссылку на менеджер директорий 
		/// </summary>
		private DalreVia.CDirectoryManager DirMan
		{
			get { return App.DirectoryManager ; }
		}
		private void SaveSettings()
		{
			try
			{
				using (StreamWriter sw = new StreamWriter(DirMan.FilePath("GeneralConfigDir", _SettingsFileName)))
				{	
					sw.WriteLine( "Device="+_DevStruct.DevNumber.ToString());
					sw.WriteLine( "Baud="+_DevStruct.Baud.ToString());
					sw.WriteLine( "StopBits="+_DevStruct.StopBits.ToString());
					sw.WriteLine( "Even="+_DevStruct.Even.ToString());
					sw.WriteLine( "Pause1="+_DevStruct.Pause1.ToString());
					sw.WriteLine( "Pause2="+_DevStruct.Pause2.ToString());
					sw.WriteLine( "Pause3="+_DevStruct.Pause3.ToString());
					sw.WriteLine( "Pause4="+_DevStruct.Pause4.ToString());
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// загрузка настроек 
		/// </summary>
		private void LoadSettings()
		{
			try
			{
				using (StreamReader sr = new StreamReader(DirMan.FilePath("GeneralConfigDir", _SettingsFileName)))
				{	
					string SLine= "";	
					string Nam ="";
					string Par ="";
					MISANEX485_DEVICE ts = new MISANEX485_DEVICE();
					ts.Initialize();
					while ( sr.EndOfStream == false )
					{
						SLine= sr.ReadLine();
						CSCADAApp.GetSParams(SLine, out Par, out Nam);
						HandleParameters(Par,  Nam, ref  ts);								
					}


					//если номер порта не задан - выходим

					if (ts.DevNumber == -1)
						return;

					if (_DevStruct.IsEqual(ts) == false)
					{
						//проверка номера порта
						System.Collections.Generic.List<int> cpl = MISANEX485_DEVICE.GetFreeDevicesList();					
						// New settings are taken only if the port they name is in the list of free
						// devices; if it is not, the earlier settings are kept.
						if (cpl.Contains(ts.DevNumber) == false)							
							return ;
						

						// запомним новые настройки
						_DevStruct = ts;						
						// Setting this flag makes DoReceive apply the new settings to the port on
						// its next call.
						_DevStruct.SettingsHasBeenChanged = true;						
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Обработка параметров
		/// </summary>
		private bool HandleParameters(string sPar, string sNam, ref MISANEX485_DEVICE ts)
		{
			switch (sPar)
			{
				case "Device":			
					ts.DevNumber = Int32.Parse(sNam);
					break;				
				case "Baud":			
					ts.Baud = Int32.Parse(sNam);
					break;
				case "StopBits":		
					ts.StopBits = Int32.Parse(sNam);
					break;
				case "Even":			
					ts.Even = Int32.Parse(sNam);
					break;
				case "Pause1":			
					ts.Pause1 = Int32.Parse(sNam);
					break;
				case "Pause2":			
					ts.Pause2 = Int32.Parse(sNam);
					break;
				case "Pause3":			
					ts.Pause3 = Int32.Parse(sNam);
					break;
				case "Pause4":			
					ts.Pause4 = Int32.Parse(sNam);
					break;
				default:
					// Any key that is not recognised throws, and that stops the whole file from
					// loading. This means SaveSettings and this switch have to keep the same set
					// of keys.
					throw (new ArgumentException());
			}
			return true ;

		}

		/// <summary>
		/// Вызывается при бездействии драйвера, обращения к оборудованию не было
		/// </summary>
		public override ulong Idle(object o)
		{
			return 0;
		}
		byte[] TransmitBuffer = null;
		byte[] ExternalTransmitBuf = null;

		/// <summary>
		/// Метод вызывает сохранение параметров в связанных системных тегах
		/// Вызывается для соответвующего события: истечения тайм-аута приема, прихода байт в конец принимающей очереди
		/// </summary>
		public override unsafe void DoReceive()
		{
			try
			{
				// вызов ф-ии настроек 
				if (_bRunSettings == true)
				{
					// The settings dialog runs here, in the driver thread. The button handler only
					// sets a flag, so the port is never set up again in the middle of an exchange.
					RunMasterSettingsInDriverThread() ;
					_bRunSettings = false;
				}
	
				//если параметры канала изменены, переинитализируемся
				if (_DevStruct.SettingsHasBeenChanged == true)
				  bTryInitialize =true;
				

				//проверяем наличие драйвера. Если не выбран - выходим
				if (IsConfigured() == false)
				{
					bTryInitialize = true;	
					return;
				}



				if (bTryInitialize == true)
				{		
					//если не прошел таймаут пробной инициализации
					if (_DevStruct.WaitTimeIsUp() == false)
						return;

					//запустить пробную инициализацию
					_DevStruct.SetupSettings();
                    _DevStruct.SettingsHasBeenChanged = false;
                    bTryInitialize = false;	
				}

				// количество опрашиваемых устройств с графиками
				int DevCount = 2;

				//запускаем обмен данными

				#region if (RecieveStady == enmRecieveStadies.MakeReqest)
				if (RecieveStady == enmRecieveStadies.MakeReqest)
				{
					try
					{
						// The poll cycle goes through Mode values 0..5. The steps are: two
						// input-register reads from slave 2, one holding-register read from slave
						// 2, graph reads from slaves 4 and 6, and finally any pending operator
						// write. After that it returns to 0.
						switch (Mode)
						{
							case 0:					
								// Request currently returns only true; a failure comes back as an
								// exception. The false branches skip to the next step without
								// waiting for an answer.
								if (Request(2, 4, 0, 43) == false)
								{
									Mode++;
									return;
								}
								// сформировали посылку, ожидаем ответа
								RecieveStady  = enmRecieveStadies.ReadAnswer;
								return;
							case 1:					
								if (Request(2, 4, 128, 125) == false)
								{
									Mode++;
									return;
								}
								// сформировали посылку, ожидаем ответа
								RecieveStady  = enmRecieveStadies.ReadAnswer;
								return;
							case 2:					
								if (Request(2, 3, 16, 32) == false)
								{
									Mode++;
									return;
								}
								// сформировали посылку, ожидаем ответа
								RecieveStady  = enmRecieveStadies.ReadAnswer;
								return;
							case 3:
								if (DevCount > 0)
								{
									if (Request(4, 3, 6100, 123) == false)
									{
										Mode++;
										return;
									}
									// сформировали посылку, ожидаем ответа
									RecieveStady  = enmRecieveStadies.ReadAnswer;
									return;
								}
								return;
							case 4:
								if (DevCount == 2)
								{
									if (Request(6, 3, 6100, 123) == false)
									{
										Mode++;
										return;
									}
									// сформировали посылку, ожидаем ответа
									RecieveStady  = enmRecieveStadies.ReadAnswer;
									return;
								}
								return;
							case 5:
								if (WriteCommand())
								{
									// The slave echoes the write; the echo is read before the
									// next request is sent.
									RecieveStady  = enmRecieveStadies.ReadAnswer;
									return;
								}
								Mode = 0;
								RecieveStady = enmRecieveStadies.MakeReqest;
								return;

							default:
								Mode = 0;
								RecieveStady = enmRecieveStadies.MakeReqest;
								return;								
						}
					}
						//связь потеряна
					catch (Misanex485NoAnswerException)
					{
						bConnectionWasLost = true;

						//занести сообщение о потере связи
						App.AddMessage(22, DateTime.Now);				
						
						bTryInitialize = true;
						RecieveStady = enmRecieveStadies.MakeReqest;
						Mode++;
						return;
					}
				}
				#endregion if (RecieveStady == enmRecieveStadies.MakeReqest)


				#region if (RecieveStady == enmRecieveStadies.ReadAnswer)
				if (RecieveStady == enmRecieveStadies.ReadAnswer)
				{
					//если ответ еще не в буфере - выйти
					try
					{
						if (_DevStruct.MIsAnswerReady() == false)
							return;
					}
						//связь потеряна
					catch (Misanex485NoAnswerException)
					{
						bConnectionWasLost = true;

						//занести сообщение о потере связи
						App.AddMessage(22, DateTime.Now);				
						
						bTryInitialize = true;				
						RecieveStady = enmRecieveStadies.MakeReqest;
						Mode++;
						return;
					}

					//считываем ответ
					try
					{
						if (_DevStruct.MReadAnswer(ref ReceiveBuffer, ref bufferIndex) == false)
						{
							RecieveStady = enmRecieveStadies.MakeReqest;
							Mode++;
							return;
						}
					}

						//связь потеряна

					catch (Misanex485NoAnswerException)
					{
						bConnectionWasLost = true;
						bTryInitialize = true;
						RecieveStady = enmRecieveStadies.MakeReqest;
						Mode++;
						return;
					}

					//если был ликвидирован сбой на линии, сбрасываем флаг потери связи
					//и заносим сообщение о восстановлении линии
							
					if (bConnectionWasLost == true && bTryInitialize == false)
					{
						bConnectionWasLost = false;
						App.AddMessage(24, DateTime.Now);
					}

					int Step = 0;

						//схлопываем посылку в один байт, начиная со второго
					#region while (Step < (bufferIndex - 3))
					while (Step < (bufferIndex - 3))
					{
						ReceiveBuffer[Step] = ReceiveBuffer[6 + Step * 2];
						Step++;
					}
					#endregion while (Step < (bufferIndex - 3))

					bufferIndex = Step;

					RecieveStady = enmRecieveStadies.HandlingPackage;

				}	//if (RecieveStady == enmRecieveStadies.ReadAnswer)
				#endregion if (RecieveStady == enmRecieveStadies.ReadAnswer)

				#region if (RecieveStady == enmRecieveStadies.HandlingPackage)
				if (RecieveStady == enmRecieveStadies.HandlingPackage)
				{
					SCADATools.FXMemoryMap memoryMap;

					//обрабатываем посылку
				
					fixed (byte* ptr = ReceiveBuffer)	
					{
						// Mode still holds the number of the request that was sent, because it is
						// only advanced after the reply is handled. This is how a reply gets
						// matched to its memory-map section.
						if (Mode == 0)
						{
							memoryMap = SCADATools.CSCADAApp.App.MemoryMap;
							lock(memoryMap)
							{
								// The byte count handed on is bufferIndex - 1, so the last
								// collapsed byte is left out of the swap and of the copy. The
								// memory map is locked while it is being filled, since it is
								// shared with the rest of the application.
								SCADATools.FXMemoryMap.XCHG_BYTES_IN_WORDS(ptr, bufferIndex - 1);
								memoryMap.FillMemMapByArrayFromSection("NOTP",ReceiveBuffer,bufferIndex - 1);
							}

							RecieveStady = enmRecieveStadies.MakeReqest;
							Mode++;
							return;
						}	
						else if (Mode == 1)
						{
							memoryMap = SCADATools.CSCADAApp.App.MemoryMap;
							lock(memoryMap)
							{
								SCADATools.FXMemoryMap.XCHG_BYTES_IN_WORDS(ptr, bufferIndex - 1);
								memoryMap.FillMemMapByArrayFromSection("NewPointer",ReceiveBuffer,bufferIndex - 1);
							}

							RecieveStady = enmRecieveStadies.MakeReqest;
							Mode++;
							return;
						}	
						else if (Mode == 2)
						{
							memoryMap = SCADATools.CSCADAApp.App.MemoryMap;
							lock(memoryMap)
							{
								SCADATools.FXMemoryMap.XCHG_BYTES_IN_WORDS(ptr, bufferIndex - 1);
								memoryMap.FillMemMapByArrayFromSection("м1ш",ReceiveBuffer,bufferIndex - 1);
							}

							RecieveStady = enmRecieveStadies.MakeReqest;
							Mode++;
							return;
						}	
						else if (Mode == 3)		
						{
							//графики первого устройства
							int CurStep = 0;
							ulong Time = App.Date2Milliseconds(DateTime.Now);
							if (buffers == null)
							{
								buffers = new ArrayList();
								for (int i = 0; i < 6; i++)
									buffers.Add(new ulong[1024]);
							}

							for (int Pack = 0; Pack < 16; Pack++)
							{
								byte StepHi = ReceiveBuffer[20 + 14 * Pack];
								byte StepLo = ReceiveBuffer[21 + 14 * Pack];
								// The step counter is big-endian. Each of the 16 records is 14
								// bytes long and starts at offset 20: two bytes of step, then six
								// big-endian channel values. Record 3, for example, takes its step
								// from bytes 62 and 63 and its first channel from bytes 64 and 65.
								CurStep = StepHi << 8 | StepLo;
								// A record is stored only when its step is greater than the last
								// step kept. Repeated or older records are not stored but do raise
								// ResetCount.
								if (StoredStep < CurStep)
								{
									ResetCount = 0;
									StoredStep = CurStep;
									for (int Chan = 0; Chan < 6; Chan++)
									{
										ulong[] Buf = (ulong[])buffers[Chan];
										// Each channel buffer holds pairs of (time, value). As a
										// result, index always moves in steps of 2, and each
										// record that is accepted uses two slots.
										Buf[index] = Time;
										ulong Val = (ulong)(ReceiveBuffer[22 + Chan * 2 + 14 * Pack] << 8 | ReceiveBuffer[23 + Chan * 2 + 14 * Pack]);
										Buf[index + 1] = Val;
									}
									index += 2;
									// Within one reply, the records that are accepted get
									// timestamps 20 ms apart, counting from the time the reply was
									// handled.
									Time += 20;
								}
								else
								{
									ResetCount++;
								}
								// Once more than 300 records in a row have not advanced the step,
								// StoredStep is set back to 0. This lets the next step be accepted
								// even if the device restarted its counter at a lower value.
								if (ResetCount > 300)
									StoredStep = 0;
							}

							// When at least 100 slots are filled (that is, 50 time/value pairs),
							// the first 100 ulongs (800 bytes) of each channel go to
							// GraphBuffer1..6 and index starts again from 0. One reply can add up
							// to 32 slots, so index can reach 130. The slots past 100 are then not
							// published and are overwritten later.
							if (index >= NumberPoints2Draw)
							{
								memoryMap = SCADATools.CSCADAApp.App.MemoryMap;
								lock(memoryMap)
								{
									for (int Chan = 0; Chan < 6; Chan++)
									{
										byte[] Bytes = new byte[NumberPoints2Draw * 8];
										Buffer.BlockCopy((ulong[])buffers[Chan], 0, Bytes, 0, Bytes.Length);
										memoryMap.FillMemMapByArrayFromSection("GraphBuffer" + (Chan + 1).ToString(), Bytes, NumberPoints2Draw * 8);
									}
								}
								index = 0;
							}

							RecieveStady = enmRecieveStadies.MakeReqest;
							Mode++;
							return;
						}
                        else if (Mode == 4)
                        {
							//графики второго устройства
							int CurStep = 0;
							ulong Time = App.Date2Milliseconds(DateTime.Now);
							if (buffers2 == null)
							{
								buffers2 = new ArrayList();
								for (int i = 0; i < 6; i++)
									buffers2.Add(new ulong[1024]);
							}

							for (int Pack = 0; Pack < 16; Pack++)
							{
								byte StepHi = ReceiveBuffer[20 + 14 * Pack];
								byte StepLo = ReceiveBuffer[21 + 14 * Pack];
								CurStep = StepHi << 8 | StepLo;
								if (StoredStep2 < CurStep)
								{
									ResetCount2 = 0;
									StoredStep2 = CurStep;
									for (int Chan = 0; Chan < 6; Chan++)
									{
										ulong[] Buf = buffers2[Chan] as ulong[];
										Buf[index2] = Time;
										ulong Val = (ulong)(ReceiveBuffer[22 + Chan * 2 + 14 * Pack] << 8 | ReceiveBuffer[23 + Chan * 2 + 14 * Pack]);
										Buf[index2 + 1] = Val;
									}
									index2 += 2;
									Time += 20;
								}
								else
								{
									ResetCount2++;
								}
								if (ResetCount2 > 300)
									StoredStep2 = 0;
							}

							// The second device works the same way, with its own step, reset count
							// and index. It publishes to GraphBuffer7..12.
							if (index2 >= NumberPoints2Draw)
							{
								memoryMap = SCADATools.CSCADAApp.App.MemoryMap;
								lock(memoryMap)
								{
									for (int Chan = 0; Chan < 6; Chan++)
									{
										byte[] Bytes = new byte[NumberPoints2Draw * 8];
										Buffer.BlockCopy((ulong[])buffers2[Chan], 0, Bytes, 0, Bytes.Length);
										memoryMap.FillMemMapByArrayFromSection("GraphBuffer" + (Chan + 7).ToString(), Bytes, NumberPoints2Draw * 8);
									}
								}
								index2 = 0;
							}

							RecieveStady = enmRecieveStadies.MakeReqest;
							Mode++;
							return;
                        }
						else if (Mode == 5)
						{
							// the echo of the operator write carries no data; the cycle starts again
							RecieveStady = enmRecieveStadies.MakeReqest;
							Mode = 0;
							return;
						}
					}	//fixed (byte* ptr = ReceiveBuffer)	
				}	//if (RecieveStady == enmRecieveStadies.HandlingPackage)
				#endregion if (RecieveStady == enmRecieveStadies.HandlingPackage)
			}
			//любые ошибки ловим и повторяем посылку
			catch (Misanex485FatalException)
			{
				_DevStruct.ReinitParameters();
				bConnectionWasLost = true;
				bTryInitialize = true;
				RecieveStady = enmRecieveStadies.MakeReqest;
				Mode++;
			}
			catch
			{
			}
		}

		public double DateTime2Milliseconds(DateTime dt)
		{
			// This counts only the time of day, so the value goes back to zero at midnight. The
			// date is not part of the result.
			double D = dt.Hour * 60 * 60 * 1000;
			D = D + dt.Minute * 60 * 1000;
			D = D + dt.Second * 1000;
			D = D + dt.Millisecond;
			return D;
		}

		/// <summary>
		/// Отправка посылок,запрошенных каналом
		/// </summary>
		private void Transmit()
		{
			if(App.TransmitStruct.Need2Transmit)
			{
				//отправляем посылку
				try
				{
					_DevStruct.MTransmit(TransmitBuffer, TransmitBuffer.Length, false);
				}
				catch
				{
				}
				App.TransmitStruct.Need2Transmit = false;
			}
		}

		//посылка запроса слейву
		//формат посылки
		//--адрес слейва, код запроса, 2 байта начального адреса, 2 байта количества регистров,контрольная сумма
		private bool Request(byte address, byte code, ushort firstparam, ushort numberparam)
		{
			if (TransmitBuffer == null)
			{
				// Every frame is 8 bytes long: address, function, 2 bytes of start address or
				// register number, 2 bytes of count or value, then the CRC.
				TransmitBuffer = new byte[8];			
				ExternalTransmitBuf = new byte[TransmitBuffer.Length];
			}

			TransmitBuffer[0] = address;
			TransmitBuffer[1] = code;

			TransmitBuffer[2] = (byte)(firstparam >> 8);
			TransmitBuffer[3] = unchecked((byte)firstparam);
			TransmitBuffer[4] = (byte)(numberparam >> 8);
			TransmitBuffer[5] = unchecked((byte)numberparam);

			//формирование CRC
			int CRC = MISANEX485_DEVICE.CalcCheckSumCRC(ref TransmitBuffer, 6, 0);
			byte CrcL = (byte)(CRC >> 8);
			byte CrcH = unchecked((byte)CRC);

			TransmitBuffer[TransmitBuffer.Length - 2] = CrcL;
			TransmitBuffer[TransmitBuffer.Length - 1] = CrcH;

			_DevStruct.MTransmit(TransmitBuffer, TransmitBuffer.Length, false);

			return true;
		}

		//Посылка команды слейву
		//формат посылки
		//--адрес слейва, код запроса, 2 байта  номер записываемого параметра, 2 байта -- записываемое значение, контрольная сумма
		private void WriteCommand(byte address, byte code, ushort paramnumber, ushort value)
		{
			try
			{
		
				//если нужен запрос на передачу, сформировать запрос
				//и передать его
				if (App.TransmitStruct.Need2Transmit)
				{
					Request(address, code, paramnumber, value);
				}
				App.TransmitStruct.Need2Transmit = false;
			}
			catch
			{
			}		
		}
		//попытка записи команды слейву
		//формат посылки
		//--адрес слейва, код запроса, 2 байта  номер записываемого параметра, 2 байта -- записываемое значение, контрольная сумма
		private bool WriteCommand()
		{
			try
			{
				if (App.TransmitStruct.Need2Transmit)
				{
					// The operator's write goes to slave 3 with function 6. The pending flag is
					// cleared only after the frame has been sent.
					if (Request(03, 6, App.TransmitStruct.ParamAddress, App.TransmitStruct.Value) == false)
					{
						return false;
					}
					
					App.TransmitStruct.Need2Transmit = false;
					return true;
				}
				
				return false;
			}
			catch
			{
				return false;

			}		
		}
	}
}

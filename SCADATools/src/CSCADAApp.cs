using System;
using System.ComponentModel;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using DalreVia;
using nsAdjustmentManager;


namespace SCADATools
{
  /// <summary>
  /// Component for manipulate with SCADA application
  /// </summary>
  public class CSCADAApp : CWinApp
  {
    /// <summary>
    /// One buffered event message; the constructor without a date stamps it with the local time at
    /// creation.
    /// </summary>
    public struct INTERNAL_MSG_STRUCT
    {
      public DateTime Date;
      public string User;
      public int Code;
      public string Source;
      public INTERNAL_MSG_STRUCT(string user, string src, int code)
        : this(user, src, code, DateTime.Now)
      {
      }
      public INTERNAL_MSG_STRUCT(string user, string src, int code, DateTime date)
      {
        User = user;
        Date = date;
        Code = code;
        Source = src;
      }
    }

    /// <summary>
    /// This transmit buffer is allocated to 4096 bytes by the CSCADAApp constructor.
    /// </summary>
    public struct Transmit
    {
      public byte Code;
      public byte Address;
      public ushort ParamAddress;
      public ushort Value;
      public bool Need2Transmit;
      public uint DataCode;
      public uint Length;
      public byte[] DataBuf;
    }

    public delegate void AlarmDelegate(bool phase);
    public delegate void MessageFlushDelegate(ArrayList MessagesList);

    protected double Value2 = 2;
    public Transmit TransmitStruct = new Transmit();

    protected System.Windows.Forms.Timer _FlushMessageTimer;
    protected System.Windows.Forms.Timer m_AlarmTimer;

    public struct SystemStruct
    {
      public int Qnumber;
      public int UBPVDnumber;
      public int MotorNumber;
    }

    public SystemStruct _SystemStruct = new SystemStruct();
    protected AdjustmentForm _AdjustmentsManager = new AdjustmentForm();

    private FXMemoryMap _WorkMemoryMap;
    private bool _AlarmPhase = false;
    private AlarmDelegate _AlarmDelegate = null;
    private ScadaSoundManager _SoundManager = null;
    protected MainDataBase _DatabaseManager;
    private ArrayList _ExternalDrivers = new System.Collections.ArrayList();
    /// <summary>
    /// Kept apart from external drivers, although both derive from ExternalObject.
    /// </summary>
    private ArrayList _CoreComponents = new System.Collections.ArrayList();
    private ArrayList _ExternalObjects = new System.Collections.ArrayList();
    private MessageFlushDelegate _MessagesFlushDelegate = null;
    private System.Windows.Forms.Timer _TransmitTimer;


    /// <summary>
    /// This list is public but shared with the flush timer; writers lock on the list itself, as
    /// AddMessage does.
    /// </summary>
    public ArrayList _MessageBufferList = new System.Collections.ArrayList();

    private ushort LO = 0;
    private ushort HI = 0;
    private UInt64 Seconds2000 = 0;
    private int TxMessageCounter = 0;
    private int AttemptCounter = 0;
    private int click = 0;


    public CSCADAApp()
    {
      TransmitStruct.DataBuf = new byte[4096];
    }

    /// <summary>
    /// Definition of alarm event
    /// </summary>
    public event AlarmDelegate AlarmEvent
    {
      add { _AlarmDelegate += value; }
      remove { _AlarmDelegate -= value; }
    }

    /// <summary>
    /// The alarm event firing  method
    /// </summary>
    /// <param name="phase"></param>
    internal void FireAlarmEvent(bool phase)
    {
      if (_AlarmDelegate != null)
        _AlarmDelegate(phase);
    }
    /// <summary>
    /// The memory map instance
    /// </summary>
    public FXMemoryMap MemoryMap
    {
      get { return _WorkMemoryMap; }
      set { _WorkMemoryMap = value; }
    }
    /// <summary>
    /// The sound manager
    /// </summary>
    public ScadaSoundManager SoundManager
    {
      get { return _SoundManager; }
    }
    /// <summary>
    /// The database manager
    /// </summary>
    public MainDataBase DBManager
    {
      get { return _DatabaseManager; }
    }
    /// <summary>
    /// This method adds external driver object instance
    /// </summary>
    /// <param name="drv"></param>
    public void AddDriverObject(DriverObject drv)
    {
      _ExternalDrivers.Add(drv);
    }

    /// <summary>
    /// The external drivers list
    /// </summary>
    public DriverObject[] ExternalDrivers
    {
      // Each read copies the list into a new array, so a loop that reads it at each step copies it
      // every time.
      get { return (DriverObject[])_ExternalDrivers.ToArray(typeof(DriverObject)); }
    }

    public void AddCoreComponent(CoreComponent cc)
    {
      _CoreComponents.Add(cc);
    }

    public CoreComponent[] CoreComponents
    {
      get { return (CoreComponent[])_CoreComponents.ToArray(typeof(CoreComponent)); }
    }

    public CoreComponent CoreComponentByGUID(Guid g)
    {
      // CoreComponents is read two or three times per pass, and each read builds a new array.
      for (int i = 0; i < CoreComponents.Length; i++)
        if (CoreComponents[i].GetGuid() == g)
          return CoreComponents[i];
      return null;
    }

    /// <summary>
    /// This method initializes external drivers
    /// </summary>
    public void InitializeDrivers(string AdjustmentDir)
    {
      foreach (DriverObject drv in ExternalDrivers)
      {
        if (drv != null)
        {
          drv.Path = AdjustmentDir;
          drv.InitInstance();
          // The node name is passed as both key and caption, so two drivers with the same name add
          // matching nodes.
          AdjustmentsManager.AddNodeItem(drv.GetAdjustmentNodeName(), drv.GetAdjustmentNodeName(), drv.GetAdjustmentControl()); //Add it in the Adjustment Manager object
        }
      }
    }
    /// <summary>
    /// This method disposes all external drivers
    /// </summary>
    public void DisposeDrivers()
    {
      // Exceptions from ExitInstance are swallowed so that one failing driver cannot stop the rest
      // from shutting down.
      foreach (DriverObject drv in ExternalDrivers)
      {
        if (drv != null)
        {
          try
          {
            drv.ExitInstance();
          }
          catch
          {
          }
        }
      }
    }
    
    public void PostInitializeDrivers()
    {
      foreach (DriverObject drv in ExternalDrivers)
      {
        if (drv != null)
        {
          try
          {
            drv.PostInitialize();
          }
          catch
          {
          }
        }
      }
    }

    public void PostInitializeCoreComponents()
    {
      foreach (CoreComponent cc in CoreComponents)
      {
        if (cc != null)
        {
          try
          {
            cc.PostInitialize();
          }
          catch
          {
          }
        }
      }
    }

    /// <summary>
    /// This method returns external driver with the specified guid
    /// </summary>
    /// <param name="g"></param>
    /// <returns></returns>
    public DriverObject ExternalDriverByGuid(Guid g)
    {
      foreach (DriverObject drv in ExternalDrivers)
        if (drv.GetGuid() == g)
          return drv;
      return null;
    }


    /// <summary>
    /// This method adds common external object
    /// </summary>
    /// <param name="ext_obj">the external object</param>
    public void AddExternalObject(ExternalObject ext_obj)
    {
      _ExternalObjects.Add(ext_obj);
    }

    /// <summary>
    /// The list of external objects
    /// </summary>
    public ExternalObject[] ExternalObjects
    {
      get { return (ExternalObject[])_ExternalObjects.ToArray(typeof(ExternalObject)); }
    }
    /// <summary>
    /// This method returns the <see cref="ExternalObject"/> with the specified 
    /// guid, or <b>null</b> if not such guid is found.
    /// </summary>
    /// <param name="g">external object guid</param>
    /// <returns><see cref="ExternalObject"/> instance or <b>null</b></returns>
    public ExternalObject ExternalObjectByGuid(Guid g)
    {
      //search for an external object with the specified guid
      foreach (ExternalObject drv in ExternalObjects)
        if (drv.GetGuid() == g)
          return drv;
      return null;
    }
    /// <summary>
    /// This method initializes all external objects. it calls the <see cref="ExternalObject.InitInstance"/>
    /// method for any of the external objects.
    /// </summary>
    public void InitializeExternalObjects(string AdjustmentDir)
    {
      foreach (ExternalObject drv in ExternalObjects)
      {
        if (drv != null)
        {
          drv.Path = AdjustmentDir;
          drv.InitInstance();
          AdjustmentsManager.AddNodeItem(drv.GetAdjustmentNodeName(), drv.GetAdjustmentNodeName(), drv.GetAdjustmentControl()); //Add it in the Adjustment Manager object
        }
      }
    }

    /// <summary>
    /// This method calls the <see cref="ExternalObject.ExitInstance"/> method for
    /// all external objects
    /// </summary>
    public void DisposeExternalObjects()
    {
      foreach (ExternalObject drv in ExternalObjects)
      {
        if (drv != null)
        {
          try
          {
            drv.ExitInstance();
          }
          catch
          {
          }
        }
      }
    }
    /// <summary>
    /// This method calls the <see cref="ExternalObject.PostInitialize"/> for all external objects
    /// </summary>
    public void PostInitializeExternalObjects()
    {
      foreach (ExternalObject drv in ExternalObjects)
      {
        if (drv != null)
        {
          try
          {
            drv.PostInitialize();
          }
          catch
          {
          }
        }
      }
    }

    /// <summary>
    /// Memory maps are destroyed first and their failure is ignored, so external objects and
    /// drivers are still released before the application exits.
    /// </summary>
    public override void Exit()
    {
      try
      {
        FXMemoryMap.DestroyAllMemMaps();
      }
      catch
      {
      }
      DisposeExternalObjects();
      DisposeDrivers();
      Application.Exit();
    }

    /// <summary>
    /// Splits at the first '='. For "a=b=c" this gives sParam "a" and sName "b=c"; with no '=',
    /// both stay null.
    /// </summary>
    public static void GetSParams(string sIn, out string sParam, out string sName)
    {
      sParam = null;
      sName = null;
      int vi = sIn.IndexOf("=");
      if (vi >= 0)
      {
        sParam = sIn.Substring(0, vi); sName = sIn.Remove(0, vi + 1);
      }
    }

    private void AlarmTick(object sender, EventArgs ea)
    {
      // The timer ticks every 500 ms, so subscribers see the phase flip twice a second: one second
      // per full blink.
      _AlarmPhase = !_AlarmPhase;
      FireAlarmEvent(_AlarmPhase);
    }

    public override bool InitInstance()
    {

      // Capacity is reserved up front so that bursts between two-second flushes do not make the
      // list grow again and again.
      _MessageBufferList.Capacity = 200000;
      _WorkMemoryMap = new FXMemoryMap();
      if (_Log == null)
        _Log = new LogStream(String.Format(CDirectoryManager.ApplicationRootDirectory + "{0}log.txt", System.IO.Path.DirectorySeparatorChar));
      
      // These are Windows Forms timers, so their ticks run on the UI thread and must be started
      // from a thread with a message loop.
      _FlushMessageTimer = new Timer();
      _FlushMessageTimer.Tick += new EventHandler(FlushMessages);
      _FlushMessageTimer.Interval = 2000;
      _FlushMessageTimer.Start();
      m_AlarmTimer = new Timer();
      m_AlarmTimer.Tick += new EventHandler(AlarmTick);
      m_AlarmTimer.Interval = 500;
      m_AlarmTimer.Start();

      // This timer is created and hooked but never started here, and its handler is empty.
      _TransmitTimer = new Timer();
      _TransmitTimer.Tick += new EventHandler(_TransmitTimer_Tick);
      _SystemStruct.UBPVDnumber = 2;
      _SoundManager = new ScadaSoundManager();
      return base.InitInstance();
    }
    protected void _AdminTool_UserChanged(string user, int access)
    {
      AddMessage("FX SCADA", 888, DateTime.Now);
    }
    public static CSCADAApp App
    {
      get { return CWinApp.App as CSCADAApp; }
    }
    public static LogStream Log
    {
      get { return _Log; }
    }
    public event MessageFlushDelegate MessageFlush
    {
      add { _MessagesFlushDelegate += value; }
      remove { _MessagesFlushDelegate -= value; }
    }
    internal void FireDoFlushMessageEvent(ArrayList MessagesList)
    {
      if (_MessagesFlushDelegate != null)
        _MessagesFlushDelegate(MessagesList);
    }

    public AdjustmentForm AdjustmentsManager
    {
      get { return _AdjustmentsManager; }
    }

    public void AddMessage(int code)
    {
      AddMessage("FX SCADA", code, DateTime.Now);
    }
    public void AddMessage(int code, DateTime date)
    {
      AddMessage("FX SCADA", code, date);
    }
    public void AddMessage(string src, int code, DateTime date)
    {
      lock (_MessageBufferList)
      {
        // The user nick is taken when the message is queued, which needs DBManager to be set.
        _MessageBufferList.Add(new INTERNAL_MSG_STRUCT(DBManager.GetCurrentUserNick(), src, code, date));
      }
    }
    public void AddMessage(string src, string user, int code, DateTime date)
    {
      lock (_MessageBufferList)
      {
        _MessageBufferList.Add(new INTERNAL_MSG_STRUCT(user, src, code, date));
      }
    }
    protected static LogStream _Log = null;
    /// this method sends the messages to <see cref="MainDataBase"/> object for storing
    /// in the database.
    public void FlushMessages(object sender, EventArgs ea)
    {
      // Count is read without the lock as a quick exit; a message added just after this is picked
      // up on the next tick.
      if (_MessageBufferList.Count == 0)
        return;

      ArrayList flushed;
      //store the messages in the database
      lock (_MessageBufferList)
      {
        for (int i = 0; i < _MessageBufferList.Count; i++)
        {
          INTERNAL_MSG_STRUCT imst = (INTERNAL_MSG_STRUCT)_MessageBufferList[i];
          // The row gets the user saved in the message when it was queued.
          DBManager.CreateNewMessageRow(imst.Source, imst.Code, imst.User,
            imst.Date, null);
        }

        //take the stored messages out of the buffer in the same lock, so a message added later
        //stays for the next flush
        flushed = new ArrayList(_MessageBufferList);
        _MessageBufferList.Clear();
      }
      // Subscribers get the flushed messages as a list of their own, outside the lock.
      FireDoFlushMessageEvent(flushed);

      _DatabaseManager.Refresh();
    }

    /// <summary>
    /// Converts seconds since 2000-01-01 00:00:00 to a date, using the same calendar rules as
    /// Date2Sec. The year is first estimated with 365.25-day years and then stepped back until its
    /// start does not pass the input.
    /// </summary>
    public DateTime Sec2Date(UInt64 seconds)
    {
      UInt64[] uiDayMassive = { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
      UInt64 uiL;
      UInt64 uiSec = seconds;
      UInt64 uiHours = (uiSec / 3600) % 24;
      UInt64 uiMin = (uiSec / 60) % 60;
      UInt64 uiSecs = uiSec % 60;
      // Расчитываем число полных лет. 
      UInt64 uiFulYears = (UInt64)((double)(uiSec / 31557600)); //365.25 дней в году
      while (uiFulYears > 0 && Date2Sec((int)uiFulYears, 1, 1, 0, 0, 0) > uiSec)
        uiFulYears--;
      // Example: 86400 gives year 0 and 86400 seconds into the year, so day 2, which is 2 January
      // 2000.
      UInt64 uiSecInCurYear = uiSec - Date2Sec((int)uiFulYears, 1, 1, 0, 0, 0);
      // расчитываем число дней в текущем году 
      UInt64 uiDaysInCurYear = uiSecInCurYear / (3600 * 24) + 1;
      // день недели 
      UInt64 uiDayOfWeek = uiDaysInCurYear % 7;
      // Every fourth year from 2000 counts as a leap year; 2100 is treated the same way.
      if (0 == (uiFulYears % 4))  // если весокосный год, то добавляем день к февралю. 			    
        uiDayMassive[1] = 29;
      UInt64 i = 0;
      while (uiDaysInCurYear > uiDayMassive[i])
      {
        uiL = uiDaysInCurYear;
        uiDaysInCurYear = uiL - uiDayMassive[i];
        i++;
      }
      // The loop leaves i as a zero-based month, and DateTime needs months 1 to 12.
      i++;
      return new DateTime((int)uiFulYears + 2000, (int)i, (int)uiDaysInCurYear, (int)uiHours, (int)uiMin, (int)uiSecs);
    }

    /// <summary>
    /// Seconds since the start of 2000, where year is an offset from 2000. Leap years are every
    /// fourth year from 0, following {366,365,365,365}. Example: (1,1,1,0,0,0) gives 366*86400 =
    /// 31622400.
    /// </summary>
    public UInt64 Date2Sec(int year, int month, int day, int hour, int min, int sec)
    {
      Int64[] uiDayMassive = { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
      Int64[] lDayOfYear = { 366, 365, 365, 365 };
      Int64 lDaysInCurYear = 0;
      Int64 i;
      for (i = 0; i < month - 1; i++)
        lDaysInCurYear += uiDayMassive[i] * 24 * 3600;
      // Adds 29 February only for months after February.
      if ((2 < month) && (0 == year % 4))
        lDaysInCurYear += 3600 * 24;
      Int64 lDaysInCurMonth = (day - 1) * 24L * 3600L;
      Int64 lHoursInCurDay = hour * 3600L;
      Int64 lMinInCurHour = min * 60L;
      Int64 lSecondsInFullYears = 0;
      for (i = 0; i < year; i++)
        lSecondsInFullYears += lDayOfYear[i % 4] * 24 * 3600;

      return (UInt64)(lSecondsInFullYears + lDaysInCurYear + lDaysInCurMonth + lHoursInCurDay + lMinInCurHour + (Int64)sec);
    }

    public UInt64 Date2Sec(DateTime dt)
    {
      return Date2Sec(dt.Year - 2000, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
    }

    public UInt64 Date2Milliseconds(int year, int month, int day, int hour, int min, int sec, int milliseconds)
    {
      Int64[] uiDayMassive = { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
      Int64[] lDayOfYear = { 366, 365, 365, 365 };
      Int64 lDaysInCurYear = 0;
      Int64 i;
      for (i = 0; i < month - 1; i++)
        lDaysInCurYear += uiDayMassive[i] * 24 * 3600;
      if ((2 < month) && (0 == year % 4))
        lDaysInCurYear += 3600 * 24;
      Int64 lDaysInCurMonth = (day - 1) * 24L * 3600L;
      Int64 lHoursInCurDay = hour * 3600L;
      Int64 lMinInCurHour = min * 60L;
      Int64 lSecondsInFullYears = 0;
      for (i = 0; i < year; i++)
        lSecondsInFullYears += lDayOfYear[i % 4] * 24 * 3600;

      UInt64 UItmp = (UInt64)(lSecondsInFullYears + lDaysInCurYear + lDaysInCurMonth + lHoursInCurDay + lMinInCurHour + (Int64)sec);
      // Example: 1 second and 250 ms give 1250.
      return (UInt64)milliseconds + UItmp * 1000;
    }

    public UInt64 Date2Milliseconds(DateTime dt)
    {
      return Date2Milliseconds(dt.Year - 2000, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, dt.Millisecond);
    }

    private void _TransmitTimer_Tick(object sender, EventArgs e)
    {
    }
  }
}

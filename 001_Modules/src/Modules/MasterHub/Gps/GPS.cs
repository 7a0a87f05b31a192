/*
 * Wraps a selectable GPS receiver behind one facade: GPS keeps a table of receiver names and
 * types, creates the chosen one with Activator, and forwards its queries and calls to that active
 * instance. For the Trimble receiver, raw bytes given to ParseData go to the library parser, which
 * is handed this object as its IParseOutput. The Id, Data and End callbacks assemble one packet at
 * a time, and End passes it to the library decoder, whose 8FAB and 8FAC callbacks store timing and
 * status packets. Once both kinds have been stored since the last buffer reset, each further one
 * copies the values into the shared base fields, rebuilds the message lists and sets the valid
 * flag.
 */
using System;
using System.Collections.Generic;

using ixtabex_com.trimble;

namespace Modules.MasterHub.Gps
{
	public class GPS
	{
		#region member variables

  /// <summary>
  /// Pairs a display name with the receiver type to instantiate; an entry's array index is the
  /// number that GpsType and SetGPSType take.
  /// </summary>
  private struct GpsTypes
  {
    public string gpsName;
    public Type gpsType;
  }

		/// <summary>
		/// Receiver that every property and call below forwards to; the constructor sets it and
		/// SetGPSType only replaces it with a newly created instance.
		/// </summary>
		private GPS_Base activeGPS;
		private GpsTypes[] gpsTypes;
		private Type gpsType = typeof(GPS_Base);

		#endregion

		#region Constructors

		public GPS()
		{
			// Entry 0 is the do-nothing base receiver and entry 1 the Trimble one. A new entry
			// needs a larger array and a type that derives from GPS_Base, or the as cast in
			// SetGPSType yields null, and that has a parameterless constructor for Activator.
			gpsTypes = new GpsTypes[2];

			gpsTypes[0].gpsName = "No GPS";
			gpsTypes[0].gpsType = typeof(GPS_Base);

			gpsTypes[1].gpsName = "Trimble Thunderbolt";
			gpsTypes[1].gpsType = typeof(GPS_Trimble);

			// Starts on the base receiver so every forwarded member works before SetGPSType is
			// called.
			activeGPS = new GPS_Base();
		}
		#endregion

		#region Class functions

  public int GpsCount
  {
    get
    {
      return gpsTypes.Length;
    }
  }

  /// <summary>
  /// Returns the name for a table index, or an empty string for any index outside 0..GpsCount-1, so
  /// callers can list the choices by looping up to GpsCount.
  /// </summary>
  public string GpsType(int theGpsNdx)
  {
    if (theGpsNdx >= 0 && theGpsNdx < gpsTypes.Length)
      return gpsTypes[theGpsNdx].gpsName;
    return "";
  }

  /// <summary>
  /// Replaces the active receiver with a fresh instance, so earlier data, flags and messages are
  /// dropped and GpsDataValid reads false until the new one decodes data. An out-of-range index
  /// leaves the current receiver in place and still returns true. False means creating the instance
  /// threw, and activeGPS is unchanged because the assignment never ran.
  /// </summary>
  public bool SetGPSType(int theGPSNdx)
  {
    try
    {
      if (theGPSNdx >= 0 && theGPSNdx < gpsTypes.Length)
      {
        activeGPS = Activator.CreateInstance(gpsTypes[theGPSNdx].gpsType) as GPS_Base;
      }
      return true;
    }
    catch
    {
      return false;
    }
  }

  public bool GpsDataValid
  {
    get
    {
      return activeGPS.GpsDataValid;
    }
  }

  public double LatitudeRad
  {
    get
    {
      return activeGPS.LatitudeRad;
    }
  }

  /// <summary>
  /// Converts radians to degrees; e.g. a stored latitude of π/4 gives (π/4 / π) × 180 = 45.
  /// </summary>
  public double LatitudeDeg
  {
    get
    {
      return (activeGPS.LatitudeRad / Math.PI) * 180;
    }
  }

  public double LongitudeRad
  {
    get
    {
      return activeGPS.LongitudeRad;
    }
  }

  public double LongitudeDeg
  {
    get
    {
      return (activeGPS.LongitudeRad / Math.PI) * 180;
    }
  }

  public double Altitude
  {
    get
    {
      return activeGPS.Altitude;
    }
  }

  public byte GpsDayOfMonth
  {
    get
    {
      return activeGPS.GpsDayOfMonth;
    }
  }

  public byte GpsHours
  {
    get
    {
      return activeGPS.GpsHours;
    }
  }

  public byte GpsMinutes
  {
    get
    {
      return activeGPS.GpsMinutes;
    }
  }

  public byte GpsMonth
  {
    get
    {
      return activeGPS.GpsMonth;
    }
  }

  public byte GpsSeconds
  {
    get
    {
      return activeGPS.GpsSeconds;
    }
  }

  public uint GpsTimeOfWeek
  {
    get
    {
      return activeGPS.GpsTimeOfWeek;
    }
  }

  public short UtcOffset
  {
    get
    {
      return activeGPS.UtcOffset;
    }
  }

  public ushort GpsWeekNumber
  {
    get
    {
      return activeGPS.GpsWeekNumber;
    }
  }

  public ushort GpsYear
  {
    get
    {
      return activeGPS.GpsYear;
    }
  }

  /// <summary>
  /// Builds a DateTime of unspecified kind from the receiver's date and time fields. Before the
  /// first valid update these are all zero, and the DateTime constructor throws
  /// ArgumentOutOfRangeException for year, month or day 0, so this only succeeds once values have
  /// been copied in.
  /// </summary>
  public DateTime DateTime
  {
    get
    {
      return new DateTime((int)activeGPS.GpsYear, (int)activeGPS.GpsMonth, (int)activeGPS.GpsDayOfMonth,
                          (int)activeGPS.GpsHours, (int)activeGPS.GpsMinutes, (int)activeGPS.GpsSeconds);
    }
  }

  /// <summary>
  /// Returns the receiver's own list object rather than a copy, so its contents change whenever the
  /// Trimble receiver rebuilds it.
  /// </summary>
  public List<string> StatusMessages
  {
    get
    {
      return activeGPS.StatusMessages;
    }
  }

  public List<string> ErrorMessages
  {
    get
    {
      return activeGPS.ErrorMessages;
    }
  }

		/// <summary>
		/// Clears the valid flag and empties the buffer.
		/// </summary>
  public virtual void Reset()
  {
    // For the Trimble receiver this also discards any partly received packet and both stored
    // packets.
    activeGPS.Reset();
  }

  /// <summary>
  /// Clears the valid flag.
  /// </summary>
  public virtual void ClearValid()
  {
    // Stored values stay in place. The Trimble receiver raises the flag again on its next 8FAB or
    // 8FAC packet, because its stored packets are kept.
    activeGPS.ClearValid();
  }

  /// <summary>
  /// Passes received data to the active gps.
  /// </summary>
  public virtual void ParseData(byte[] theBuff, int theBufLen)
  {
    // The Trimble receiver keeps its partial packet and receive state in fields between calls.
    activeGPS.ParseData(theBuff, theBufLen);
  }

		#endregion

		/// <summary>
		/// Basic gps interface.
		/// </summary>
  private class GPS_Base
  {
    /// <summary>
    /// Single store for all readings: subclasses write these fields and the public properties only
    /// read them.
    /// </summary>
    protected bool gpsDataValid;
    /// <summary>
    /// Local time of the last complete update, set by the Trimble receiver.
    /// </summary>
    protected DateTime gpsTimeStamp;
    protected double latitudeRad;
    protected double longitudeRad;
    protected double altitude;
    protected byte gpsDayOfMonth;
    protected byte gpsHours;
    protected byte gpsMinutes;
    protected byte gpsMonth;
    protected byte gpsSeconds;
    protected uint gpsTimeOfWeek;
    protected short utcOffset;
    protected ushort gpsWeekNumber;
    protected ushort gpsYear;
    protected List<string> statusMessages;
    protected List<string> errorMessages;

    #region virtual functions

    /// <summary>
    /// Starts invalid with empty, non-null message lists, so the list properties in GPS never
    /// return null.
    /// </summary>
    public GPS_Base()
    {
      gpsDataValid = false;
      statusMessages = new List<string>();
      errorMessages = new List<string>();
    }

    public virtual bool GpsDataValid
    {
      get
      {
        return this.gpsDataValid;
      }
    }

    public virtual DateTime GpsTimeStamp
    {
      get
      {
        return this.gpsTimeStamp;
      }
    }

    public double LatitudeRad
    {
      get
      {
        return this.latitudeRad;
      }
    }

    public double LongitudeRad
    {
      get
      {
        return this.longitudeRad;
      }
    }

    public double Altitude
    {
      get
      {
        return this.altitude;
      }
    }

    public byte GpsDayOfMonth
    {
      get
      {
        return this.gpsDayOfMonth;
      }
    }

    public byte GpsHours
    {
      get
      {
        return this.gpsHours;
      }
    }

    public byte GpsMinutes
    {
      get
      {
        return this.gpsMinutes;
      }
    }

    public byte GpsMonth
    {
      get
      {
        return this.gpsMonth;
      }
    }

    public byte GpsSeconds
    {
      get
      {
        return this.gpsSeconds;
      }
    }

    public uint GpsTimeOfWeek
    {
      get
      {
        return this.gpsTimeOfWeek;
      }
    }

    public short UtcOffset
    {
      get
      {
        return this.utcOffset;
      }
    }

    public ushort GpsWeekNumber
    {
      get
      {
        return this.gpsWeekNumber;
      }
    }

    public ushort GpsYear
    {
      get
      {
        return this.gpsYear;
      }
    }

    public List<string> StatusMessages
    {
      get
      {
        return this.statusMessages;
      }
    }

    public List<string> ErrorMessages
    {
      get
      {
        return this.errorMessages;
      }
    }

    /// <summary>
    /// The base has no buffer, so resetting only clears the valid flag.
    /// </summary>
    public virtual void Reset()
    {
      ClearValid();
    }

    public virtual void ClearValid()
    {
      this.gpsDataValid = false;
    }

    /// <summary>
    /// Ignores its input, which keeps the "No GPS" entry invalid for good.
    /// </summary>
    public virtual void ParseData(byte[] theBuff, int theBufLen)
    {
    }

    #endregion
  }

		/// <summary>
		/// Trimble thunderBolt unit.
		/// </summary>
  private class GPS_Trimble : GPS_Base, IParseOutput, IDecodeOutput
  {
    #region Member Variables

    /// <summary>
    /// Library object that performs both the byte-level parse and the packet decode, calling back
    /// into this object through its two interfaces.
    /// </summary>
    private ISystem lowLevLib;
    /// <summary>
    /// Waiting between packets, Receiving after an Id callback until End or a reset.
    /// </summary>
    private RecvState recvState;
    /// <summary>
    /// Number of bytes held in packet, the Id byte included; at least 1 while Receiving.
    /// </summary>
    private int packetSize;
    /// <summary>
    /// Latest decoded 8FAB and 8FAC packets with their arrival flags; these are structs held in
    /// fields, so the code sets their members in place.
    /// </summary>
    private Command8FABStruct command8FABBuf;
    private Command8FACStruct command8FACBuf;

    #endregion

    #region variables

		/// <summary>
		/// Assembly buffer for one packet: the Id byte at index 0, followed by at most 999 data
		/// bytes.
		/// </summary>
		private byte[]		packet = new byte[1000];

    #endregion

    /// <summary>
    /// recvState and packetSize start at their defaults, Waiting and 0, and both command buffers
    /// start with valid false.
    /// </summary>
    public GPS_Trimble()
    {
      this.lowLevLib = new SystemClass();
      gpsDataValid = false;
    }

    #region GPS_Base functions

    /// <summary>
    /// Data becomes valid again only after a new 8FAB and a new 8FAC have both been decoded.
    /// </summary>
    public override void Reset()
    {
      ClearValid();
      ResetBuf();
    }

    /// <summary>
    /// Hands the bytes to the library parser with this object as its IParseOutput.
    /// </summary>
    public override void ParseData(byte[] theBuff, int theBufLen)
    {
      lowLevLib.Parse(this, theBuff, theBufLen);
    }

    #endregion

    #region helper functions

    /// <summary>
    /// Also forgets both stored packets, so after any reset both packet kinds must arrive again
    /// before values refresh. gpsDataValid is not lowered here, so the last values stay readable
    /// and still reported valid. The UpdateValidaty call does nothing, because both flags were just
    /// cleared.
    /// </summary>
    private void ResetBuf()
    {
      recvState = RecvState.Waiting;
      packetSize = 0;
      command8FABBuf.valid = false;
      command8FACBuf.valid = false;
      UpdateValidaty();
    }

    /// <summary>
    /// Runs after each stored packet and does nothing until both kinds are held. After that, each
    /// new 8FAB or 8FAC recopies all fields from both buffers, so values can combine a fresh packet
    /// with an older one of the other kind.
    /// </summary>
    private void UpdateValidaty()
    {
      if (command8FABBuf.valid && command8FACBuf.valid)
      {
        this.latitudeRad = command8FACBuf.data.Latitude;
        this.longitudeRad = command8FACBuf.data.Longitude;
        this.altitude = command8FACBuf.data.Altitude;
        this.gpsDayOfMonth = command8FABBuf.data.DayOfMonth;
        this.gpsHours = command8FABBuf.data.Hours;
        this.gpsMinutes = command8FABBuf.data.Minutes;
        this.gpsMonth = command8FABBuf.data.Month;
        this.gpsSeconds = command8FABBuf.data.Seconds;
        this.gpsTimeOfWeek = command8FABBuf.data.TimeOfWeek;
        this.utcOffset = command8FABBuf.data.UtcOffset;
        this.gpsWeekNumber = command8FABBuf.data.WeekNumber;
        this.gpsYear = command8FABBuf.data.Year;
        // Both lists are emptied and rebuilt, so they reflect only the two current packets.
        statusMessages.Clear();
        errorMessages.Clear();

        // Alarm fields are bit masks: each set bit adds its own message, so several errors can
        // appear together and none appear when a field is zero.
        if ((command8FACBuf.data.CriticalAlarms & Packet8FACCriticalAlarms.CriticalAlarmsRomCheck) != 0)
          errorMessages.Add("ROM checksum error");
        if ((command8FACBuf.data.CriticalAlarms & Packet8FACCriticalAlarms.CriticalAlarmsRomChecksumFail) != 0)
          errorMessages.Add("ROM checksum failed");
        if ((command8FACBuf.data.CriticalAlarms & Packet8FACCriticalAlarms.CriticalAlarmsPowerFail) != 0)
          errorMessages.Add("Power supply failure");
        if ((command8FACBuf.data.CriticalAlarms & Packet8FACCriticalAlarms.CriticalAlarmsOscVoltage) != 0)
          errorMessages.Add("Oscillator control voltage at rail");
        if ((command8FACBuf.data.CriticalAlarms & Packet8FACCriticalAlarms.CriticalAlarmsFpgaFail) != 0)
          errorMessages.Add("FPGA check has failed");

        if ((command8FACBuf.data.MinorAlarms & Packet8FACMinorAlarms.MinorAlarmsAntOpen) != 0)
          errorMessages.Add("Antenna is open");
        if ((command8FACBuf.data.MinorAlarms & Packet8FACMinorAlarms.MinorAlarmsAntShorted) != 0)
          errorMessages.Add("Antenna is shorted");
        if ((command8FACBuf.data.MinorAlarms & Packet8FACMinorAlarms.MinorAlarmsTfomHigh) != 0)
          errorMessages.Add("Control voltage is near rail");
        if ((command8FACBuf.data.MinorAlarms & Packet8FACMinorAlarms.MinorAlarmsTestMode) != 0)
          errorMessages.Add("In test mode");
        if ((command8FACBuf.data.MinorAlarms & Packet8FACMinorAlarms.MinorAlarmsLeapSecond) != 0)
          errorMessages.Add("Leap second pending");
        if ((command8FACBuf.data.MinorAlarms & Packet8FACMinorAlarms.MinorAlarmsNoPos) != 0)
          errorMessages.Add("No stored position");
        if ((command8FACBuf.data.MinorAlarms & Packet8FACMinorAlarms.MinorAlarmsWarmup) != 0)
          errorMessages.Add("Not disciplining oscillator");
        if ((command8FACBuf.data.MinorAlarms & Packet8FACMinorAlarms.MinorAlarmsSurveyWarmup) != 0)
          errorMessages.Add("Not tracking satellites");
        if ((command8FACBuf.data.MinorAlarms & Packet8FACMinorAlarms.MinorAlarmsSurvey) != 0)
          errorMessages.Add("Survey in progress");

        // Each of the four mode and status fields adds at most one status line; a value that
        // matches nothing in its chain adds none.
        if (command8FACBuf.data.ReceiverMode == Packet8FACReceiverMode.Packet8FACReceiverModeAutomatic)
          statusMessages.Add("Receiver mode: Automatic");
        else if (command8FACBuf.data.ReceiverMode == Packet8FACReceiverMode.Packet8FACReceiverModeClockHold)
          statusMessages.Add("Receiver mode: Clock hold");
        else if (command8FACBuf.data.ReceiverMode == Packet8FACReceiverMode.Packet8FACReceiverModeDGPSRef)
          statusMessages.Add("Receiver mode: DGPS reference");
        else if (command8FACBuf.data.ReceiverMode == Packet8FACReceiverMode.Packet8FACReceiverModeFullPos)
          statusMessages.Add("Receiver mode: Full position");
        else if (command8FACBuf.data.ReceiverMode == Packet8FACReceiverMode.Packet8FACReceiverModeHoriz)
          statusMessages.Add("Receiver mode: Horizontal");
        else if (command8FACBuf.data.ReceiverMode == Packet8FACReceiverMode.Packet8FACReceiverModeOvedet)
          statusMessages.Add("Receiver mode: Overdetermined clock");
        else if (command8FACBuf.data.ReceiverMode == Packet8FACReceiverMode.Packet8FACReceiverModeSatellite)
          statusMessages.Add("Receiver mode: Single satellite");

        if (command8FACBuf.data.DiscipliningMode == Packet8FACDiscipliningMode.Packet8FACDiscipliningModeAutoHoldover)
          statusMessages.Add("Disciplining mode: Auto holdover");
        else if (command8FACBuf.data.DiscipliningMode == Packet8FACDiscipliningMode.Packet8FACDiscipliningModeNotused)
          statusMessages.Add("Disciplining mode: Disciplining disabled");
        else if (command8FACBuf.data.DiscipliningMode == Packet8FACDiscipliningMode.Packet8FACDiscipliningModeManualHoldover)
          statusMessages.Add("Disciplining mode: Manual holdover");
        else if (command8FACBuf.data.DiscipliningMode == Packet8FACDiscipliningMode.Packet8FACDiscipliningModeNormal)
          statusMessages.Add("Disciplining mode: Normal");
        else if (command8FACBuf.data.DiscipliningMode == Packet8FACDiscipliningMode.Packet8FACDiscipliningModeNotused)
          statusMessages.Add("Disciplining mode: Not used");
        else if (command8FACBuf.data.DiscipliningMode == Packet8FACDiscipliningMode.Packet8FACDiscipliningModePowerup)
          statusMessages.Add("Disciplining mode: Power up");
        else if (command8FACBuf.data.DiscipliningMode == Packet8FACDiscipliningMode.Packet8FACDiscipliningModeRecovery)
          statusMessages.Add("Disciplining mode: Recovery");

        if (command8FACBuf.data.GpsDecodingStatus == Packet8FACGpsDecodingStatus.Packet8FACGpsDecodingStatusBad)
          statusMessages.Add("GPS decoding status: Chosen satellite is unusable");
        else if (command8FACBuf.data.GpsDecodingStatus == Packet8FACGpsDecodingStatus.Packet8FACGpsDecodingStatusDoingFixes)
          statusMessages.Add("GPS decoding status: Doing fixes");
        else if (command8FACBuf.data.GpsDecodingStatus == Packet8FACGpsDecodingStatus.Packet8FACGpsDecodingStatusNoGpsTime)
          statusMessages.Add("GPS decoding status: Do not have GPS time");
        else if (command8FACBuf.data.GpsDecodingStatus == Packet8FACGpsDecodingStatus.Packet8FACGpsDecodingStatusNoUsable)
          statusMessages.Add("GPS decoding status: No un-useable satellites");
        else if (command8FACBuf.data.GpsDecodingStatus == Packet8FACGpsDecodingStatus.Packet8FACGpsDecodingStatusOneSv)
          statusMessages.Add("GPS decoding status: Only 1 useable satellite");
        else if (command8FACBuf.data.GpsDecodingStatus == Packet8FACGpsDecodingStatus.Packet8FACGpsDecodingStatusTwoSv)
          statusMessages.Add("GPS decoding status: Only 2 useable satellites");
        else if (command8FACBuf.data.GpsDecodingStatus == Packet8FACGpsDecodingStatus.Packet8FACGpsDecodingStatusThreeSv)
          statusMessages.Add("GPS decoding status: Only 3 useable satellites");
        else if (command8FACBuf.data.GpsDecodingStatus == Packet8FACGpsDecodingStatus.Packet8FACGpsDecodingStatusHighPdop)
          statusMessages.Add("GPS decoding status: PDOP is too high");
        else if (command8FACBuf.data.GpsDecodingStatus == Packet8FACGpsDecodingStatus.Packet8FACGpsDecodingStatusTraimReject)
          statusMessages.Add("GPS decoding status: TRAIM rejected fix");

        if (command8FACBuf.data.DiscipliningActivity == Packet8FACDiscipliningActivity.Packet8FACDiscipliningActivityCompensatingOcxo)
          statusMessages.Add("Disciplining activity: Compensating OCXO");
        else if (command8FACBuf.data.DiscipliningActivity == Packet8FACDiscipliningActivity.Packet8FACDiscipliningActivityFrequencyLocking)
          statusMessages.Add("Disciplining activity: Frequency locking");
        else if (command8FACBuf.data.DiscipliningActivity == Packet8FACDiscipliningActivity.Packet8FACDiscipliningActivityInactive)
          statusMessages.Add("Disciplining activity: Inactive");
        else if (command8FACBuf.data.DiscipliningActivity == Packet8FACDiscipliningActivity.Packet8FACDiscipliningActivityInitLoopFilter)
          statusMessages.Add("Disciplining activity: Initialising loop filter");
        else if (command8FACBuf.data.DiscipliningActivity == Packet8FACDiscipliningActivity.Packet8FACDiscipliningActivityOscWarmup)
          statusMessages.Add("Disciplining activity: Oscillator warming up");
        else if (command8FACBuf.data.DiscipliningActivity == Packet8FACDiscipliningActivity.Packet8FACDiscipliningActivityPhaseLocking)
          statusMessages.Add("Disciplining activity: Phase locking");
        else if (command8FACBuf.data.DiscipliningActivity == Packet8FACDiscipliningActivity.Packet8FACDiscipliningActivityPlacingPps)
          statusMessages.Add("Disciplining activity: Placing PPS");

        // Formatted with one decimal in the current culture; e.g. 12.34 gives "12.3".
        statusMessages.Add("PPS offset: " + command8FACBuf.data.PpsOffset.ToString("0.0") + " ns");
        statusMessages.Add("10 MHz offset: " + command8FACBuf.data._10MHzOffset.ToString("0.0") + " ppb");
        statusMessages.Add("Temperature: " + command8FACBuf.data.Temperature.ToString("0.0") + " degC");

        // For each timing flag, a clear bit selects the first message and a set bit the second.
        if ((command8FABBuf.data.TimingFlag & Packet8FABTimingFlag.Packet8FABTimingFlagMask_UtcInfoAvailable) == 0)
          statusMessages.Add("UTC information available");
        else
          statusMessages.Add("No UTC information available");

        if ((command8FABBuf.data.TimingFlag & Packet8FABTimingFlag.Packet8FABTimingFlagMask_UtcInfoAvailable) == 0)
          statusMessages.Add("Time set from GPS");
        else
          statusMessages.Add("Time set from user");

        if ((command8FABBuf.data.TimingFlag & Packet8FABTimingFlag.Packet8FABTimingFlagMask_TimeIsSet) == 0)
          statusMessages.Add("Time is set");
        else
          statusMessages.Add("Time is not set");

        if ((command8FABBuf.data.TimingFlag & Packet8FABTimingFlag.Packet8FABTimingFlagMask_PpsAlignedToGpsTime) == 0)
          statusMessages.Add("PPS aligned to GPS time");
        else
          statusMessages.Add("PPS aligned to UTC time");

        if ((command8FABBuf.data.TimingFlag & Packet8FABTimingFlag.Packet8FABTimingFlagMask_GpsTimeIsUtc) == 0)
          statusMessages.Add("Reported time is GPS time");
        else
          statusMessages.Add("Reported time is UTC time");

        // Raised only here, after all values and messages are in place; the timestamp is local
        // time.
        gpsDataValid = true;
        gpsTimeStamp = DateTime.Now;
      }
    }
       #endregion

    #region IParseOutput Members

    /// <summary>
    /// Starts a packet. An Id that arrives while already Receiving resets instead, which leaves
    /// Waiting, so the following Data bytes also reset and the whole packet is lost until the next
    /// Id.
    /// </summary>
    void IParseOutput.Id(byte theId)
    {
      if (recvState != RecvState.Waiting)
      {
        ResetBuf();
        return;
      }

      recvState = RecvState.Receiving;
      packet[0] = theId;
      packetSize = 1;
    }

    /// <summary>
    /// Data outside a packet resets. Since packetSize is 1 after Id, up to 999 bytes are accepted;
    /// once packetSize reaches 1000, the next byte resets everything.
    /// </summary>
    void IParseOutput.Data(byte theByte)
    {
      if (recvState != RecvState.Receiving)
      {
        ResetBuf();
        return;
      }

      if (0 < packetSize && packetSize < packet.Length)
      {
        packet[packetSize] = theByte;
        ++packetSize;
      }
      else
      {
        ResetBuf();
      }
    }

    /// <summary>
    /// Passes the assembled packet to the decoder with this object as its IDecodeOutput, then
    /// returns to Waiting for the next Id; an End outside a packet resets instead.
    /// </summary>
    void IParseOutput.End()
    {
      if (recvState != RecvState.Receiving)
      {
        ResetBuf();
        return;
      }

      // While Receiving, packetSize is at least 1, because any path that would clear it goes
      // through ResetBuf, which also leaves Receiving.
      if (packetSize > 0)
      {
        lowLevLib.Decode(this, packet, packetSize);
        packetSize = 0;
      }
      recvState = RecvState.Waiting;
    }

    #endregion

    #region IDecodeOutput Members

    /// <summary>
    /// Unrecognised packets are ignored and leave the stored packets and current values untouched.
    /// </summary>
    void IDecodeOutput.PacketUnknown()
    {
    }

    /// <summary>
    /// Stores the timing packet with its arrival time, then attempts an update; 8FAC below does the
    /// same for the status packet.
    /// </summary>
    void IDecodeOutput.Packet8FAB(Packet8FAB thePacket)
    {
      command8FABBuf.valid = true;
      command8FABBuf.timeStamp = DateTime.Now;
      command8FABBuf.data = thePacket;
      UpdateValidaty();
    }

    void IDecodeOutput.Packet8FAC(Packet8FAC thePacket)
    {
      command8FACBuf.valid = true;
      command8FACBuf.timeStamp = DateTime.Now;
      command8FACBuf.data = thePacket;
      UpdateValidaty();
    }

    #endregion
    private struct Command8FABStruct
    {
      public bool valid;
      public DateTime timeStamp;
      public Packet8FAB data;
    }

    private struct Command8FACStruct
    {
      public bool valid;
      public DateTime timeStamp;
      public Packet8FAC data;
    }

    private enum RecvState
    {
      Waiting,
      Receiving,
    }
  }
  }
}

/*
 * Turns device parameters, each identified by a zone character, an index character and a 32-bit
 * unsigned value, into readable text. GetParamDisplay builds one display line. It handles a few
 * parameters with fixed text. Otherwise it joins GetParamName, GetReadableValue and GetParamUnit
 * as "name = value+unit" plus a caller-given delimiter, and blanks some lines whose value is zero.
 * GetReadableValue reads instance state (NumberOfChannels and HwVersion), so these must hold the
 * device's values before affected parameters are formatted. The name and unit lookups are static
 * and use no state. Two helpers unpack a value into four ASCII characters and test one bit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace Event_File_Reader_9_2
{
    /// <summary>
    /// Holds the device state that formatting depends on, plus the shared scaling constants.
    /// GetReadableValue reads NumberOfChannels for the sampling period and the reference channel
    /// range, and reads HwVersion for the audio lowpass lookup. GetParamDisplay reads HwVersion to
    /// hide the headstage type, so callers set these before asking for text.
    /// </summary>
    public class FileParser
    {

        /// <summary>
        /// Equals bit 1 (binary 10), the same bit BitwiseCheck tests when pinId is 1.
        /// </summary>
        public const int StreamingOnMask = 2;
        internal const string placeHolderName = "____";
        /// <summary>
        /// Decimal megabytes (10^6, not 1,048,576): a FlashFileSize of 2500000 is shown as 2.5 with
        /// the MBytes unit.
        /// </summary>
        public const int BToMb = 1000000; // for converting flash space and file size from bytes to Mb
        public const int BToKb = 1000;    // for converting administration file size from bytes to KB
        /// <summary>
        /// Divisor of 10^6 used by ClockPeriod, DacResolution, AdcPeriod and MonitorAdcPeriod:
        /// 31250000 becomes 31.25.
        /// </summary>
        public const int PicoToMicro = 1000000;
        /// <summary>
        /// Divisor of 1000 used only for AdcResolution: 195 becomes 0.195 with the uV unit.
        /// </summary>
        public const int NanoToMicro = 1000;
        public uint StimPeriod { get; set; }
        public uint DacResolution { get; set; }
        /// <summary>
        /// Read by GetReadableValue. Up to 16, it multiplies the AdcPeriod value. Above 16, a fixed
        /// factor replaces it. It is also the exclusive upper bound for a RefChannel value that is
        /// shown as a number.
        /// </summary>
        public uint NumberOfChannels { get; set; }
        internal DeviceIdConstant Device_ID { get; set; }

        //======================================
        // protected methods for derived classes
        // to parse the parameters and  
        // GetReadableValue
        //======================================
        protected int HwVersion = 1;
        /// <summary>
        /// Lowpass corner table: the row is HwVersion - 1 and the column is the raw
        /// AudioLpfFrequency value. HwVersion 1 with value 2 gives 20, and HwVersion 2 with value 2
        /// gives 40, shown with the " kHz" unit. Only HwVersion 1 or 2 and values 0 to 3 fall
        /// inside the array; anything else throws IndexOutOfRangeException.
        /// </summary>
        private readonly int[,] AudioLpfLookup = { { 5, 10, 20, 40 }, { 10, 20, 40, 80 } };
        /// <summary>
        /// Method determines what model of number to display depending on the parameter.  Not every number
        /// value is displyed as an int.
        /// </summary>
        /// <param name="zone"></param>
        /// <param name="index"></param>
        /// <param name="value"></param>
        /// <returns> A string if of the model to be displayed.</returns>
        protected string GetReadableValue(char zone, char index, uint value, int[] channelList = null)
        {
            // Each zone casts the index character to its own enum and picks one conversion. The
            // value is formatted as it stands, divided by one of the scaling constants, or mapped
            // from a small code to a word. Zones with no case, and indexes with no case in a zone,
            // fall through to a default that returns the plain decimal value.
            switch (zone)
            {
                case (char)ParamZones.System:
                    var paramName = (SystemZone)index;
                    switch (paramName)
                    {
                        // This value is never shown; with the "Logger type" label the line reads
                        // "Logger type = ".
                        case SystemZone.SanityCheck: return "";
                        // For example, 1234 gives "1.234", 1200 gives "1.20" and 2000 gives "2.00".
                        case SystemZone.SwVersion: return ((decimal)value / 1000).ToString("0.0##").PadRight(4, '0');
                        // Pads to at least two digits: 7 gives "07", while 123 stays "123".
                        case SystemZone.ModuleId: return Convert.ToString(value).PadLeft(2, '0');
                        case SystemZone.MsCount: return Convert.ToString(value);  // property of system zone
                        case SystemZone.StoredTime: return DateTimeConversion.ConvertTime(value, true, false); // amount of time elapsed since the clock sync
                        case SystemZone.Date: return DateTimeConversion.ConvertDate(value);
                        case SystemZone.MsReference: return Convert.ToString(value);
                        case SystemZone.BatResolution: return Convert.ToString(value);
                        case SystemZone.TempResolution: return Convert.ToString(value);
                        case SystemZone.ImpResolution: return Convert.ToString(value);
                        // Uses the same ConvertTime arguments as StoredTime; StoredTime itself
                        // never gets here from GetParamDisplay, which replaces that line with
                        // fixed text.
                        case SystemZone.CurentTime: return DateTimeConversion.ConvertTime(value, true, false);
                        case SystemZone.HwVersion: return Convert.ToString(value);
                        // Only exactly 1 reads "Enabled"; 0, 2 or any other value reads
                        // "Disabled".
                        case SystemZone.RTKEnabled:	return (value==1)?"Enabled":"Disabled";
                        default: return Convert.ToString(value);
                    }

                // Only the two timing and resolution values are scaled, using decimal division so
                // the text has no binary rounding: a ClockPeriod of 31250000 gives "31.25", which
                // GetParamUnit labels "us".
                case (char)ParamZones.Stimulator:
                    var paramName2 = (StimZone)index;
                    switch (paramName2)
                    {
                        case StimZone.ClockPeriod: return Convert.ToString((decimal)value / PicoToMicro);  //convert clock period to uS
                        case StimZone.DacResolution: return Convert.ToString((decimal)value / PicoToMicro);  //convert Dac resoluation to uV
                        case StimZone.AutoPowerDown: return Convert.ToString(value);
                        case StimZone.ImpedanceResult: return Convert.ToString(value);
                        case StimZone.SeriesResistance: return Convert.ToString(value);
                        default: return Convert.ToString(value);
                    }

                // Several cases here depend on instance state: AdcPeriod uses NumberOfChannels,
                // RefChannel compares against it, and AudioLpfFrequency indexes the lookup table
                // by HwVersion.
                case (char)ParamZones.DataStreamer:
                    var paramName3 = (DStreamZone)index;
                    switch (paramName3)
                    {
                        case DStreamZone.AdcPeriod:
                            // With 16 or fewer channels, the raw period is scaled to microseconds
                            // and multiplied by the channel count. For example, 500000 with 16
                            // channels gives 0.5 * 16 = "8". With NumberOfChannels still 0, the
                            // result is "0".
                            if (NumberOfChannels <= 16)
                                return Convert.ToString((double)value / PicoToMicro * NumberOfChannels);   //convert ADC period to us
                            else
                            {
                                // Above 16 channels, the multiplier is fixed at 1000.0 / 60 * 2
                                // (about 33.33) whatever the count. The value 500000 then gives
                                // about 16.67, printed with the full double digits.
                                double EffectiveTime = 1000.0 / 60 * 2;
                                return Convert.ToString((double)value / PicoToMicro * EffectiveTime);   //convert ADC period to us
                            }
                        // Decimal division by 1000: 195 becomes "0.195", labelled uV by
                        // GetParamUnit.
                        case DStreamZone.AdcResolution: return Convert.ToString((decimal)value / NanoToMicro);  //convert ADC resolution to uV

                        case DStreamZone.MonitorBufferBase: return Convert.ToString(value);
                        case DStreamZone.RefChannel:
                            // With 32 channels, values 0 to 31 are shown as numbers, and 32 or
                            // more read "GND". When NumberOfChannels is 0, every value reads
                            // "GND".
                            if (value >= 0 && value < NumberOfChannels)
                                return Convert.ToString(value);
                            else
                                return "GND";
                        case DStreamZone.MonitorBusy: return Convert.ToString(value);
                        // For this flag and the next, only exactly 1 reads "Enabled".
                        case DStreamZone.SettleCheck: return value == 1 ? "Enabled" : "Disabled";
                        case DStreamZone.LogFastResults: return value == 1 ? "Enabled" : "Disabled";
                        // Subtracts a midpoint of 2048 and scales by 3.3, giving a signed decimal:
                        // 2048 gives 0, 3048 gives 3300 and 1048 gives -3300. The high threshold
                        // below uses the same formula.
                        case DStreamZone.SettleThresholdLow: return Convert.ToString(((decimal)value - 2048) * 3300 / 1000);
                        case DStreamZone.SettleThresholdHigh: return Convert.ToString(((decimal)value - 2048) * 3300 / 1000);
                        case DStreamZone.SettleTimerResolution: return Convert.ToString(value);
                        case DStreamZone.SettleTime: return Convert.ToString(value);  // property of data streamer zone, relative to effective sampling rate
                        case DStreamZone.SettleCounter: return Convert.ToString(value);  // property of data streamer zone
                        // Same picosecond-to-microsecond division as ClockPeriod: 62500000 gives
                        // "62.5", labelled us.
                        case DStreamZone.MonitorAdcPeriod: return Convert.ToString((decimal)value / PicoToMicro);
                        // A selector, not a number: 1 shows "300" and every other value shows "1",
                        // both labelled Hz.
                        case DStreamZone.BwSel: return (value == 1) ? "300" : "1";
                        case DStreamZone.AudioLpfFrequency: 
                            // Throws IndexOutOfRangeException when HwVersion is outside 1 to 2 or
                            // the value is outside 0 to 3, because the lookup table has two rows
                            // of four entries.
                            return Convert.ToString(AudioLpfLookup[HwVersion-1, (int)value]);
                        case DStreamZone.AudioSamplingRateHz: return Convert.ToString(value);
                        case DStreamZone.AudioPgaEnabled: return Convert.ToString(value);
                        case DStreamZone.AudioPreampEnabled: return Convert.ToString(value);
                        case DStreamZone.AudioPaHpf: return Convert.ToString(value);
                        case DStreamZone.AudioPaGain: return Convert.ToString(value);
                        // This flag and the two signedness flags below show "true" only for
                        // exactly 1.
                        case DStreamZone.DcDcSyncOnForRecording : return value==1? "true":"false";
                        case DStreamZone.NeuralDataSigned : return value==1? "true":"false";
                        case DStreamZone.NeuralDataBits : return Convert.ToString(value);
                        case DStreamZone.AudioDataSigned : return value==1? "true":"false";
                        case DStreamZone.AudioDataBits :  return Convert.ToString(value);
                        case DStreamZone.AudioGain:  return Convert.ToString(value);
                        // A zero value never reaches the screen through GetParamDisplay, which
                        // blanks this line when the value is 0.
                        case DStreamZone.MultipleMagnetometerIsLogging : return value==1? "Enabled":"Disabled";
                        default: return Convert.ToString(value);
                    }

                // Timing values here are plain numbers that GetParamUnit labels ms; the logging
                // and status codes are mapped to words.
                case (char)ParamZones.Led:
                    var paramName4 = (LEDZone)index;
                    switch (paramName4)
                    {
                        case LEDZone.OnTime: return Convert.ToString(value);
                        case LEDZone.OffTime: return Convert.ToString(value);
                        // Codes 0 and 1 have their own text; 2 and any larger code read "Log Every
                        // Toggle".
                        case LEDZone.LogEvents:
                            if (value == 0) return "No Logging";
                            else if (value == 1) return "Log Only Manual Toggles";
                            else return "Log Every Toggle";
                        case LEDZone.Status:
                            // Codes 0 to 3 have names, and anything else reads "Unknown status".
                            // GetParamDisplay drops the whole line when the value is 0.
                            switch (value)
                            {
                                case 0: return "Off";
                                case 1: return "On";
                                case 2: return "Pulsed";
                                case 3: return "Pulse on File Start";
                                default: return "Unknown status";
                            }
                        case LEDZone.IrOnTime: return Convert.ToString(value);
                        case LEDZone.IrOffTime: return Convert.ToString(value);
                        case LEDZone.IrLogEvents:
                            if (value == 0) return "No Logging";
                            else if (value == 1) return "Log Only Manual Toggles";
                            else return "Log Every Toggle";
                        // Unlike the red LED status, this has no unknown case: 2 and every larger
                        // code read "Pulsed".
                        case LEDZone.IrStatus:
                            if (value == 0) return "Off";
                            else if (value == 1) return "On";
                            else return "Pulsed";
                        default: return Convert.ToString(value);
                    }

                case (char)ParamZones.Radio:
                    // Every radio parameter listed here, and any other radio index, is shown as a
                    // plain decimal number; GetParamUnit adds no unit for this zone.
                    var paramName5 = (RFZONE)index;
                    switch (paramName5)
                    {
                        case RFZONE.ClockPeriod: return Convert.ToString(value);
                        case RFZONE.RssiMonitorOn: return Convert.ToString(value);
                        case RFZONE.PingPeriod: return Convert.ToString(value);
                        case RFZONE.PingOffset: return Convert.ToString(value);
                        case RFZONE.RxPeriod: return Convert.ToString(value);
                        case RFZONE.RxOnTime: return Convert.ToString(value);
                        case RFZONE.RssiResult: return Convert.ToString(value);
                        case RFZONE.ResponseDelay: return Convert.ToString(value);
                        case RFZONE.ResponseSkew: return Convert.ToString(value);
                        case RFZONE.BaseSerialNumber: return Convert.ToString(value);
                        default: return Convert.ToString(value);
                    }

                case (char)ParamZones.File:
                    var paramName6 = (FileZone)index;
                    switch (paramName6)
                    {
                        // Byte count shown in decimal megabytes: 2500000 gives "2.5", labelled
                        // MBytes.
                        case FileZone.FlashFileSize: return Convert.ToString((decimal)value / BToMb);
                        case FileZone.NumberOfFiles: return Convert.ToString(value);
                        case FileZone.LastFileWritten: return Convert.ToString(value);
                        case FileZone.FileNameRoot:
                            // The four bytes of the value become four characters wrapped in double
                            // quotes. On a little-endian machine the value 0x44434241 gives
                            // "\"ABCD\"". The result always has four characters, so indexes 0 to 3
                            // are always present.
                            char[] charFileRoot = ConvertUInt32ToCharArray(value);
                            return "\"" + Convert.ToString(charFileRoot[0]) + Convert.ToString(charFileRoot[1]) + Convert.ToString(charFileRoot[2]) + Convert.ToString(charFileRoot[3]) + "\"";
                        case FileZone.Reserved: return Convert.ToString(value);
                        case FileZone.NumberOfFilesToRecord: return Convert.ToString(value);
                        // Byte count in decimal kilobytes: 65536 gives "65.536", labelled KBytes.
                        case FileZone.AdminFileSize: return Convert.ToString((decimal)value / BToKb);
                        case FileZone.AdminLocation: return Convert.ToString(value);
                        case FileZone.AdminFreeSpace: return Convert.ToString(value);
                        case FileZone.Password: return Convert.ToString(value);
                        case FileZone.BlocktablePtr: return Convert.ToString(value);
                        case FileZone.BlocktableSize: return Convert.ToString(value);
                        case FileZone.FlashDataPtr: return Convert.ToString(value);
                        case FileZone.NandWritePtr: return Convert.ToString(value);
                        case FileZone.NandReadPtr: return Convert.ToString(value);
                        case FileZone.NandWriteBufferSize: return Convert.ToString(value);
                        case FileZone.NandReadBufferSize: return Convert.ToString(value);
                        case FileZone.EraseBusy: return Convert.ToString(value);
                        case FileZone.FormatBusy: return Convert.ToString(value);
                        default: return Convert.ToString(value);
                    }

                case (char)ParamZones.MotionSensor:
                    var paramName7 = (MotionSensorZone)index;
                    switch (paramName7)
                    {
                        // Any nonzero value counts as enabled here, unlike the many flags
                        // elsewhere that require exactly 1.
                        case MotionSensorZone.Enabled:  if (value == 0)
                                                            return "Disabled";
                                                        else
                                                            return "Enabled";
                        case MotionSensorZone.Channel: return Convert.ToString(value);
                        case MotionSensorZone.BufferSize: return Convert.ToString(value);
                        case MotionSensorZone.MonitorAcquisition: return Convert.ToString(value);
                        // Codes 0 to 3 select 250, 500, 1000 or 2000, labelled deg/s. Any other
                        // code falls back to 250, the same as code 0.
                        case MotionSensorZone.GyroscopeRange:   int degPerSecond;
                                                                switch (value)
                                                                {
                                                                    case 0:     degPerSecond = 250;
                                                                                break;
                                                                    case 1:     degPerSecond = 500;
                                                                                break;
                                                                    case 2:     degPerSecond = 1000;
                                                                                break;
                                                                    case 3:     degPerSecond = 2000;
                                                                                break;
                                                                    default:    degPerSecond = 250;
                                                                                break;
                                                                }
                                                                return degPerSecond.ToString();
                        // Codes 0 to 3 select multipliers of 2, 4, 8 or 16, and any other code
                        // falls back to 2.
                        case MotionSensorZone.AccelerometerRange:   int accelerationNumber;
                                                                    switch (value)
                                                                    {
                                                                        case 0:     accelerationNumber = 2;
                                                                                    break;
                                                                        case 1:     accelerationNumber = 4;
                                                                                    break;
                                                                        case 2:     accelerationNumber = 8;
                                                                                    break;
                                                                        case 3:     accelerationNumber = 16;
                                                                                    break;
                                                                        default:    accelerationNumber = 2;
                                                                                    break;
                                                                    }

                                                                    // Converts to m/s^2 using 9.8 per unit: code 2 gives
                                                                    // 8 * 9.8 = "78.4", and code 0 gives "19.6".
                                                                    float acceleration = accelerationNumber * 9.8f;
                                                                    return acceleration.ToString();
                        default: return Convert.ToString(value);
                    }

                // Two kinds of entry share this zone. Index 255 prints the whole channel list
                // passed by the caller, and any other index reports whether that single channel is
                // on.
                case (char)ParamZones.Channel:  string channelList2 = "";
                                                int numChannels = 0;
                                                switch (index)
                                                {
                                                    // Requires a non-null channelList: {1, 2, 5} builds
                                                    // "1 2 5 " and the trailing space is removed to give
                                                    // "1 2 5". An empty array makes Remove(-1) throw
                                                    // ArgumentOutOfRangeException.
                                                    case (char)255:     for(int i=0; i<channelList.Length; i++)
                                                                        {
                                                                            channelList2 += Convert.ToString(channelList[i]) + " ";
                                                                            numChannels++;
                                                                        }
                                                                        channelList2 = channelList2.Remove(channelList2.Length - 1);
                                                                        return channelList2;

                                                    // Only the low 16 bits of the value are compared
                                                    // with the index. With index 3, the value 0x00010003
                                                    // reads "Enabled", because its low half is 3.
                                                    default:    if (index == (ushort)value)
                                                                    return "Enabled";
                                                                else
                                                                    return "Disabled";
                                                }

                // Switches on the raw index character instead of an enum variable, comparing it
                // with the enum values cast to char.
                case (char)ParamZones.Altimeter: switch (index)
                                                 {
                                                     case (char)AltimeterZone.Frequency: return value.ToString();
                                                    // Only exactly 1 reads "Enabled".
                                                    case (char)AltimeterZone.IsLogging:   if (value == 1)
                                                                                            return "Enabled";
                                                                                        else
                                                                                            return "Disabled";
                                                     // Unknown altimeter and GPS indexes return a short
                                                     // text containing the index, not a plain value.
                                                     default: return "Index = " + index.ToString();
                                                }

                case (char)ParamZones.Gps: switch (index)
                                           {
                                               case (char)GpsZone.IsLogging: if (value == 1)
                                                                                return "Enabled";
                                                                            else
                                                                                return "Disabled";

                                               default: return "Index = " + index.ToString();
                                           }

                // Any zone without a case shows the plain decimal value.
                default: return Convert.ToString(value);
            }
        }

        /// <summary>
        /// Reads the value as four bytes and decodes each byte as one ASCII character; FileNameRoot
        /// uses it to show the value as a four-character name.
        /// </summary>
        protected static char[] ConvertUInt32ToCharArray (uint val)
        {
            // Produces exactly four bytes in the machine's byte order, so on a little-endian
            // machine the lowest byte comes first.
            Byte[] byteConversion = BitConverter.GetBytes(val);
            // ASCII decoding turns each byte into one character, so the array has four entries.
            // Bytes above 127 become '?', and zero bytes stay as '\0' characters.
            char[] charConversion = Encoding.ASCII.GetString(byteConversion).ToCharArray();

            return charConversion;
        }

        

        /// <summary>
        /// Tests one bit of the value. For a value of 6 (binary 110), pinId 1 builds mask 2 and
        /// returns true, while pinId 0 returns false. C# uses only the low five bits of an int
        /// shift count, so pinId 33 tests the same bit as pinId 1.
        /// </summary>
        internal bool BitwiseCheck(uint uintValue, int pinId)
        {
            int bitWiseOperand = 1 << pinId;
            // A uint combined with an int is widened to long before the AND. Pin 31 therefore
            // still works: its negative mask keeps bit 31 set after widening.
            if ((uintValue & bitWiseOperand) != 0)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// the method constructs a readable line of information for
        /// a signle paramerer with an eco string appended to the end
        /// </summary>
        /// <param name="zone">formal param zone</param>
        /// <param name="index">param index</param>
        /// <param name="value">param value</param>
        /// <param name="delimiter">additional delimiter printed at the end of the string</param>
        /// <param name="channelList">array containing the channel list if we return the channel map</param>
        /// <returns></returns>
        protected string GetParamDisplay(char zone, char index, uint value, string delimiter, int[] channelList = null)
        {
            // The fixed-text and AudioSource checks come before the generic path, so GetParamName
            // and GetReadableValue are never asked about those two parameters here.
            string displayString;
            // This parameter is replaced by a fixed text. The value is ignored.
            if (zone == (char)ParamZones.System && index == (char)SystemZone.StoredTime)
                displayString = "Clocks synchronized" + delimiter;
            else if (zone == (char)ParamZones.DataStreamer && index == (char)DStreamZone.AudioSource)
            {
                string description;
                switch (value)
                {
                    // Codes 0 to 3 name which audio input is selected. Any other code reads
                    // "Unknown value; " so the line is still shown.
                    case 0: description = "Neither; "; break;
                    case 1: description = "Internal; "; break;
                    case 2: description = "External; "; break;
                    case 3: description = "Both; "; break;
                    default: description = "Unknown value; "; break;

                }
                // This line takes its "; " ending from the description and never gets the caller's
                // delimiter, unlike the other branches.
                displayString = "Audio source" + " = " + description;
            }
            else if (zone == (char)ParamZones.DataStreamer && index == (char)DStreamZone.HeadstageType && HwVersion == 9)
                return "";
            else
            {
                // Reached for every other parameter except the headstage type on HwVersion 9,
                // which returned empty just above. The unit is appended with no space. For
                // example, with 16 channels, an AdcPeriod of 500000 and the delimiter "; ", this
                // gives "Sampling Period = 8us; ". The line is built in full first, and the checks
                // below may then replace it with an empty string.
                displayString = GetParamName(zone, index) + " = " + GetReadableValue(zone, index, value, channelList) + GetParamUnit(zone, index) + delimiter;
                if (zone == (char)ParamZones.Led && index == (char)LEDZone.Status) // red led pulse parameters, only display if they are enabled
                {
                    // A zero status, shown as "Off", hides the line; codes 1 to 3 and unknown
                    // codes still display.
                    if (value == 0)
                        displayString = "";
                }
                else if (zone == (char)ParamZones.Radio && index == (char)RFZONE.RssiMonitorOn) //only display if radio is pulsed
                {
                    // A zero value hides the signal strength monitor line; any nonzero value
                    // displays it.
                    if (value == 0)
                        displayString = "";
                }
                else if (zone == (char)ParamZones.DataStreamer && index == (char)DStreamZone.MultipleMagnetometerIsLogging) //only display if streaming is enabled
                {
                    // A zero value, which would read "Disabled", hides the line; only nonzero
                    // values display.
                    if (value == 0)
                        displayString = "";
                }
            }
            // An empty string means the parameter is hidden, and callers that join lines receive
            // it like any other entry.
            return displayString;
        }

        /// <summary>
        /// given the zone and index, returns the parameter name as a string
        /// </summary>
        /// <param name="zone"></param>
        /// <param name="index"></param>
        /// <returns>string of parameter name</returns>
        protected static string GetParamName(char zone, char index)
        {
            // A pure lookup with no instance state, which is why it is static. Each zone casts the
            // index character to its enum and returns a fixed label. Any zone or index without a
            // case yields "Unknown Parameter: Zone = z Index = i", with both shown as decimal
            // integers, so unlisted parameters still display instead of failing.
            switch (zone)
            {
                case (char)ParamZones.System:
                    {
                        SystemZone par = (SystemZone)index;
                        switch (par)
                        {
                            // GetReadableValue returns an empty value for this parameter, so the
                            // display line is just the label and " = ".
                            case SystemZone.SanityCheck: return "Logger type";
                            case SystemZone.SwVersion: return "Firmware Version";
                            case SystemZone.ModuleId: return "Serial Number";
                            case SystemZone.MsCount: return "16KHz Counter";
                            // GetParamDisplay shows fixed text for this parameter instead of this
                            // label; the label appears only when GetParamName is called directly.
                            case SystemZone.StoredTime: return "Clock Synchronization Time";
                            case SystemZone.Date: return "Date";
                            case SystemZone.MsReference: return "16KHz Reference";
                            case SystemZone.BatResolution: return "battery voltage resolution";
                            case SystemZone.TempResolution: return "temperature resolution";
                            case SystemZone.ImpResolution: return "impedance resolution";
                            case SystemZone.CurentTime: return "Time";
                            case SystemZone.NumHardFaults: return "Number of hard faults";
                            case SystemZone.SequenceNumber: return "Sequence number";
                            case SystemZone.ShutdownVoltage: return "Shutdown voltage in uV";
                            case SystemZone.RssiCalibrationConstant: return "Radio strength calibration constant";
                            case SystemZone.RadioLoggerSleepTime: return "Radio logger sleep time";
                            case SystemZone.RadioLoggerOnTime: return "Radio logger on time";
                            case SystemZone.LowVdd: return "Low voltage mode";
                            case SystemZone.FineTimingFrequency: return "Fine timing frequency";
                            case SystemZone.ClockDiffConstDelay: return "Clock difference constant delay";
                            case SystemZone.LoggerFrequencyTune: return "Logger frequency tune";
                            case SystemZone.DoubleCoreClock: return "Double core clock";
                            case SystemZone.VbatCalibration: return "Battery voltage calibration";
                            case SystemZone.SelfTimedLoggingDownTime: return "Self timed logging downtime";
                            case SystemZone.SelfTimedLoggingUpTime: return "Self timed logging uptime";
                            case SystemZone.SelfTimedLogEnable: return "Self timed log enabled";
                            case SystemZone.SelfTimedNumberOfCycles: return "Self timed number of cycles";
                            case SystemZone.WriteSelfTimingToFlash: return "Write self timing to flash";
                            case SystemZone.HwVersion: return "Hardware version";
                            case SystemZone.TransmissionDelay: return "Transmission delay";
                            case SystemZone.RTKEnabled: return "RTK enabled";
                            default: return String.Format("Unknown Parameter: Zone = {0} Index = {1}", (int)zone, (int)index);
                        }
                    }

                case (char)ParamZones.Stimulator:
                    {
                        StimZone par = (StimZone)index;
                        switch (par)
                        {
                            case StimZone.ClockPeriod: return "Stimulator Clock Period";
                            case StimZone.DacResolution: return "DAC Resolution";
                            case StimZone.AutoPowerDown: return "auto power down period";
                            case StimZone.ImpedanceResult: return "Impedance";
                            case StimZone.SeriesResistance: return "Stimulator series resistance";
                            case StimZone.ToneClockFrequency: return "Tone clock frequency";
                            case StimZone.AbortToneSequence: return "Abort tone sequence";
                            case StimZone.TrimStimulusSymmetry: return "Trim stimulus symmetry";
                            case StimZone.ToneJitterMs: return "Tone jitter ms";
                            case StimZone.ToneFrequency: return "Tone frequency";
                            case StimZone.TonePeriod: return "Tone period";
                            case StimZone.ToneOntime: return "Tone on time";
                            case StimZone.ToneEnable: return "Enable tone";
                            case StimZone.ToneLogTones: return "Log tones";
                            default: return String.Format("Unknown Parameter: Zone = {0} Index = {1}", (int)zone, (int)index);
                        }
                    }

                case (char)ParamZones.DataStreamer:
                    {
                        DStreamZone par = (DStreamZone)index;
                        switch (par)
                        {
                            // Paired with the us unit and the channel-count scaling in
                            // GetReadableValue.
                            case DStreamZone.AdcPeriod: return "Sampling Period";
                            case DStreamZone.AdcResolution: return "ADC Resolution";
                            case DStreamZone.MonitorBufferBase: return "base address of monitor buffer";
                            case DStreamZone.RefChannel: return "Reference Channel";
                            case DStreamZone.MonitorBusy: return "monitor busy flag";
                            case DStreamZone.SettleCheck: return "Fast Reset Checking";
                            case DStreamZone.LogFastResults: return "Fast Reset Logging";
                            case DStreamZone.SettleThresholdLow: return "Low Threshold for Fast Reset";
                            case DStreamZone.SettleThresholdHigh: return "High Threshold for Fast Reset";
                            case DStreamZone.SettleTimerResolution: return "fast reset timer resolution";
                            case DStreamZone.SettleTime: return "Fast Reset Pulse Duration";
                            case DStreamZone.SettleCounter: return "Fast Reset Count";
                            case DStreamZone.MonitorAdcPeriod: return "Monitor ADC Period";
                            case DStreamZone.BwSel: return "Low Cutoff Frequency";
                            case DStreamZone.RefToGnd: return "Reference connection";
                            case DStreamZone.TetrodeMonitor: return "Tetrode monitor";
                            case DStreamZone.HighPassFilter: return "High pass filter";
                            case DStreamZone.LowPassFilter: return "Low pass filter";
                            case DStreamZone.ReadDataSampleSize: return "Sample size";
                            case DStreamZone.ReadDataSkipFactor: return "Skip factor";
                            case DStreamZone.HeadstagesMask: return "Head-stage mask";
                            case DStreamZone.ChannelsPerHeadstage: return "Channels per head-stage";
                            case DStreamZone.MaxMonitorSamples: return "Maximum monitor samples";
                            case DStreamZone.HsIndexForRw: return "Head-stage for reference access";
                            case DStreamZone.ReferenceIndex: return "Reference channel switched to index";
                            case DStreamZone.AudioEn: return "Microphone active";
                            case DStreamZone.AudioChannel: return "Channel Overwritten by Audio";
                            case DStreamZone.HeadstageType: return "Headstage type";
                            case DStreamZone.NeuralConnector: return "Neural connector options";
                            case DStreamZone.FlashChannelMap: return "Channel map write to flash command";
                            case DStreamZone.Permission64Channels: return "License for 32 channels";
                            case DStreamZone.DcDcSyncOn: return "Power supply synchronized to CPU clock";
                            case DStreamZone.MaskChannelSubset: return "Subset of usable channels";
                            case DStreamZone.NumDroppedBlocks: return "Number of dropped blocks";
                            case DStreamZone.AudioF: return "Audio lowpass cutoff in 10kHz multiples";
                            case DStreamZone.AudioHpfSel: return "Audio highpass option";
                            case DStreamZone.AudioG: return "Audio gain";
                            // An empty label makes GetParamDisplay produce a line that starts with
                            // " = " followed by the value.
                            case DStreamZone.CmDownloadsReady: return "";
                            case DStreamZone.AudioDivAdcClock: return "Sampling mode";
                            case DStreamZone.AudioPgaGain: return "PGA Gain";
                            case DStreamZone.AudioFilterClockEnabled: return "Active filter enabled";
                            case DStreamZone.AudioSamplingRateHz: return "Audio Sampling rate";
                            case DStreamZone.AudioPgaEnabled: return "PGA enabled";
                            // GetParamDisplay formats AudioSource itself with the full "Audio
                            // source" text, so this label appears only when GetParamName is called
                            // directly.
                            case DStreamZone.AudioSource: return " source";
                            case DStreamZone.AudioPreampEnabled: return "Preamplifier enabled";
                            case DStreamZone.AudioLpfFrequency: return "LPF frequency";
                            case DStreamZone.AudioPaHpf: return "High frequency HPF";
                            case DStreamZone.AudioPaGain: return "Preamplifier high gain";
                            case DStreamZone.DcDcSyncOnForRecording : return "Dc to Dc synchronization while recording";
                            case DStreamZone.NeuralDataSigned : return "Neural data signed";
                            case DStreamZone.NeuralDataBits : return "Number of neural bits";
                            case DStreamZone.AudioDataSigned : return "Audio data signed";
                            case DStreamZone.AudioDataBits :  return "Number of audio bits";
                            case DStreamZone.AudioGain:  return "Audio gain";
                            case DStreamZone.MultipleMagnetometerIsLogging : return "Multiple magnetometer Logging";
                            default: return String.Format("Unknown Parameter: Zone = {0} Index = {1}", (int)zone, (int)index);
                        }
                    }

                case (char)ParamZones.Led:
                    {
                        LEDZone par = (LEDZone)index;
                        switch (par)
                        {
                            case LEDZone.OnTime: return "Red-LED On Time";
                            case LEDZone.OffTime: return "Red-LED Off Time";
                            case LEDZone.LogEvents: return "Red-LED Event Logging";
                            // The whole red LED status line is hidden by GetParamDisplay when the
                            // status is 0.
                            case LEDZone.Status: return "Red-LED Status";
                            case LEDZone.IrOnTime: return "Green/IR-LED On Time";
                            case LEDZone.IrOffTime: return "Green/IR-LED Off Time";
                            case LEDZone.IrLogEvents: return "Green/IR-LED Event Logging";
                            case LEDZone.IrStatus: return "Green/IR-LED Status";
                            case LEDZone.IndicatorStatus: return "Indicator Status";
                            case LEDZone.TricolorStatus: return "Tricolor status";
                            case LEDZone.Alt0Status: return "Alt0 status";
                            case LEDZone.Alt1Status: return "Alt1 status";
                            default: return String.Format("Unknown Parameter: Zone = {0} Index = {1}", (int)zone, (int)index);
                        }
                    }

                case (char)ParamZones.Radio:
                    {
                        RFZONE par = (RFZONE)index;
                        switch (par)
                        {
                            case RFZONE.ClockPeriod: return "timer resolution in ps";
                            case RFZONE.RssiMonitorOn: return "signal strength monitor";
                            case RFZONE.PingPeriod: return "ping period";
                            case RFZONE.PingOffset: return "ping offset";
                            case RFZONE.RxPeriod: return "receiver pulse period";
                            case RFZONE.RxOnTime: return "receiver on time";
                            case RFZONE.RssiResult: return "signal strength result";
                            case RFZONE.ResponseDelay: return "response delay";
                            case RFZONE.ResponseSkew: return "delay increment per serial number";
                            case RFZONE.BaseSerialNumber: return "base serial number";
                            case RFZONE.TxPowerByte: return "Radio transmitter power";
                            case RFZONE.RxDesensitize: return "Low power radio receiver";
                            case RFZONE.StartupFrequency: return "Startup frequency";
                            case RFZONE.RssiNow: return "Current radio signal strength";
                            case RFZONE.BeepOnNoCommsEn: return "Beep if no radio signals received";
                            case RFZONE.BeepOnNoCommsMs: return "Radio signal beep timeout";
                            case RFZONE.FrequencyMin: return "Minimum frequency";
                            case RFZONE.FrequencyMax: return "Maximum frequency";
                            case RFZONE.TuneTemp: return "Frequency adjustment integer";
                            case RFZONE.PulseEnable: return "Enable pulse";
                            case RFZONE.FrequencyTuneDither: return "Frequency adjustment decimal";
                            default: return String.Format("Unknown Parameter: Zone = {0} Index = {1}", (int)zone, (int)index);
                        }
                    }

                case (char)ParamZones.File:
                    {
                        FileZone par = (FileZone)index;
                        switch (par)
                        {
                            case FileZone.FlashFileSize: return "Neural Data File Size";
                            case FileZone.NumberOfFiles: return "Number of Neural Data Files";
                            case FileZone.LastFileWritten: return "last flash file written";
                            // Paired with the quoted four-character text that GetReadableValue
                            // builds through ConvertUInt32ToCharArray.
                            case FileZone.FileNameRoot: return "Flash File Root Name";
                            case FileZone.Reserved: return "Not Used";
                            case FileZone.NumberOfFilesToRecord: return "Number of Files to Record";
                            case FileZone.AdminFileSize: return "Event Log File Size";
                            case FileZone.AdminLocation: return "location in event log file";
                            case FileZone.AdminFreeSpace: return "Event Log Free Space";
                            case FileZone.Password: return "Password";
                            case FileZone.BlocktablePtr: return "bad block table address";
                            case FileZone.BlocktableSize: return "bad block table size";
                            case FileZone.FlashDataPtr: return "on-chip flash data block address";
                            case FileZone.NandWritePtr: return "address of flash write buffer";
                            case FileZone.NandReadPtr: return "address of flash read buffer";
                            case FileZone.NandWriteBufferSize: return "NAND write buffer size";
                            case FileZone.NandReadBufferSize: return "NAND read buffer size";
                            case FileZone.EraseBusy: return "erase busy flag";
                            case FileZone.FormatBusy: return "format busy flag";
                            case FileZone.NumberOfBadBlocks: return "Number of bad blocks";
                            case FileZone.SdCardPresent: return "SD card present";
                            case FileZone.SdEventLogFlashPeriod: return "Event log flash period";
                            case FileZone.DownloadBufferBase: return "Download buffer base";
                            case FileZone.DownloadBufferSize: return "Download buffer size";
                            case FileZone.MaximumNumberOfFiles: return "Maximum number of files";
                            default: return String.Format("Unknown Parameter: Zone = {0} Index = {1}", (int)zone, (int)index);
                        }
                    }

                case (char)ParamZones.MotionSensor:
                    {
                        MotionSensorZone par = (MotionSensorZone)index;
                        switch (par)
                        {
                            case MotionSensorZone.Enabled: return "Motion Sensor Logging";
                            case MotionSensorZone.Channel: return "Channel Overwritten by Motion Sensor";
                            case MotionSensorZone.BufferSize: return "Motion Sensor Buffer Size";
                            case MotionSensorZone.MonitorAcquisition: return "Motion Sensor Monitor Acquisition";
                            case MotionSensorZone.GyroscopeRange: return "Gyroscope Range";
                            case MotionSensorZone.AccelerometerRange: return "Accelerometer Range";
                            default: return String.Format("Unknown Parameter: Zone = {0} Index = {1}", (int)zone, (int)index);
                        }
                    }

                case (char)ParamZones.Channel:  
                    {
                        switch (index)
                        {
                            // Index 255 is the same index that GetReadableValue treats as the full
                            // channel list; every other index names a single channel.
                            case (char)255   : return "Channel Map";
                            default    : return "Channel " + Convert.ToString(index);
                        }
                    }

                // The Altimeter and GPS zones do not use the generic unknown-parameter text; each
                // returns its own fallback, which omits the index.
                case (char)ParamZones.Altimeter:
                    {
                        switch (index)
                        {
                            case (char)AltimeterZone.Frequency: return "Altimeter frequency";
                            case (char)AltimeterZone.IsLogging: return "Altimeter Logging";
                            default: return "Altimeter unknown index";
                        }
                    }

                case (char)ParamZones.Gps:
                    {
                        switch (index)
                        {
                            case (char)GpsZone.IsLogging: return "Gps Logging";
                            default: return "Gps unknown index";
                        }
                    }

                // Zones without a case get the same unknown-parameter text as unknown indexes,
                // with the zone and index as decimal integers.
                default: return String.Format("Unknown Parameter: Zone = {0} Index = {1}", (int)zone, (int)index);
            }
        }

        /// <summary>
        /// given the zone and index, returns the unit of parameter as a string
        /// </summary>
        /// <param name="zone"></param>
        /// <param name="index"></param>
        /// <returns>string of parameter unit</returns>
        protected static string GetParamUnit(char zone, char index)
        {
            // Returns a unit suffix that GetParamDisplay appends right after the value with no
            // space, so an empty result adds nothing. Each unit must match the scaling in
            // GetReadableValue. For example, AdcPeriod is divided by PicoToMicro there and
            // labelled "us" here, and FlashFileSize is divided by BToMb there and labelled
            // "MBytes" here.
            switch (zone)
            {
                case (char)ParamZones.System:
                    {
                        SystemZone par = (SystemZone)index;
                        switch (par)
                        {
                            case SystemZone.SanityCheck: return "";
                            case SystemZone.SwVersion: return "";
                            case SystemZone.ModuleId: return "";
                            case SystemZone.MsCount: return "";
                            case SystemZone.StoredTime: return "";
                            case SystemZone.Date: return "";
                            case SystemZone.MsReference: return "";
                            // The raw resolution value is printed undivided, so the unit applies
                            // to the number as stored.
                            case SystemZone.BatResolution: return "nV";
                            case SystemZone.TempResolution: return "";
                            case SystemZone.ImpResolution: return "nV";
                            case SystemZone.CurentTime: return "";
                            default: return "";
                        }
                    }

                case (char)ParamZones.Stimulator:
                    {
                        StimZone par = (StimZone)index;
                        switch (par)
                        {
                            // Paired with the PicoToMicro division for ClockPeriod and
                            // DacResolution in GetReadableValue.
                            case StimZone.ClockPeriod: return "us";
                            case StimZone.DacResolution: return "uV";
                            case StimZone.ImpedanceResult: return "kOhms";
                            case StimZone.SeriesResistance: return "Ohms";
                            default: return "";
                        }
                    }

                case (char)ParamZones.DataStreamer:
                    {
                        DStreamZone par = (DStreamZone)index;
                        switch (par)
                        {
                            case DStreamZone.AdcPeriod: return "us";
                            case DStreamZone.AdcResolution: return "uV";
                            // The low and high thresholds share the 2048-midpoint formula in
                            // GetReadableValue and this unit.
                            case DStreamZone.SettleThresholdLow: return "uV";
                            case DStreamZone.SettleThresholdHigh: return "uV";
                            case DStreamZone.SettleTimerResolution: return "nV";
                            case DStreamZone.SettleTime: return "uV";
                            case DStreamZone.MonitorAdcPeriod: return "us";
                            case DStreamZone.BwSel: return "Hz";
                            case DStreamZone.AudioSamplingRateHz: return "Hz";
                            // The only unit with a leading space, so a value of 20 reads "20 kHz",
                            // while other values run straight into their unit, as in "8us".
                            case DStreamZone.AudioLpfFrequency: return " kHz";
                            default: return "";
                        }
                    }

                case (char)ParamZones.Led:
                    {
                        LEDZone par = (LEDZone)index;
                        switch (par)
                        {
                            // The four LED timing values are printed unscaled, so their raw values
                            // are taken as milliseconds.
                            case LEDZone.OnTime: return "ms";
                            case LEDZone.OffTime: return "ms";
                            case LEDZone.IrOnTime: return "ms";
                            case LEDZone.IrOffTime: return "ms";
                            case LEDZone.IrStatus: return "";
                            default: return "";
                        }
                    }

                // Every radio index has an empty unit, whether or not it is named in GetParamName.
                case (char)ParamZones.Radio:
                    {
                        RFZONE par = (RFZONE)index;
                        switch (par)
                        {
                            default: return "";
                        }
                    }

                case (char)ParamZones.File:
                    {
                        FileZone par = (FileZone)index;
                        switch (par)
                        {
                            // Matches the decimal divisions in GetReadableValue: FlashFileSize by
                            // BToMb and AdminFileSize by BToKb. AdminFreeSpace stays as raw bytes.
                            case FileZone.FlashFileSize: return "MBytes";
                            case FileZone.AdminFileSize: return "KBytes";
                            case FileZone.AdminFreeSpace: return "Bytes";
                            case FileZone.NumberOfFiles: return "";
                            case FileZone.FileNameRoot: return "";
                            case FileZone.Reserved: return "";
                            case FileZone.NumberOfFilesToRecord: return "";
                            case FileZone.AdminLocation: return "";
                            case FileZone.Password: return "";
                            case FileZone.BlocktableSize: return "";
                            case FileZone.FlashDataPtr: return "";
                            case FileZone.NandWritePtr: return "";
                            case FileZone.NandReadPtr: return "";
                            case FileZone.NandWriteBufferSize: return "";
                            case FileZone.NandReadBufferSize: return "";
                            case FileZone.EraseBusy: return "";
                            case FileZone.FormatBusy: return "";
                            default: return "";
                        }

                    }

                case (char)ParamZones.MotionSensor:
                    {
                        MotionSensorZone par = (MotionSensorZone)index;
                        switch (par)
                        {
                            // Matches the range codes decoded in GetReadableValue: degrees per
                            // second for the gyroscope, and the multiplier times 9.8 for the
                            // accelerometer.
                            case MotionSensorZone.GyroscopeRange: return "deg/s";
                            case MotionSensorZone.AccelerometerRange: return "m/s^2";
                            default: return "";
                        }
                    }

                case (char)ParamZones.Channel:  
                    {
                        // Channel entries are words or a list of channel numbers, so they never
                        // carry a unit, including the full channel map at index 255.
                        return "";
                    }

                // Zones without a case add no unit, in line with the plain decimal value
                // GetReadableValue returns for them.
                default: return "";
            }

        }

    }
}

// Stand-in for the recording device, which cannot be had here: it writes sample recordings, an old
// single-file event log (LOG.NLE) and a new block-format file set (EVENT000.DF1, NEUR0000.DF1,
// NEUR0001.DF1), laid out byte for byte as the readers in src/ (OldFileParser, NewFileParser and
// EventRecordSet) read them.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace SampleRecordings
{
    /// <summary>
    /// Writes the sample recordings. All numbers are little-endian. Times are whole milliseconds
    /// from midnight, so equal times compare equal after the readers scale them. The new-format
    /// record and block builders are public, so that tests can write other recordings.
    /// </summary>
    public static class SampleRecordingWriter
    {
        /// <summary>Old single-file event log.</summary>
        public const string OldLogFileName = "LOG.NLE";

        /// <summary>Event file of the new set: the events outside recordings.</summary>
        public const string EventFileName = "EVENT000.DF1";

        /// <summary>First data file of the recording (file index 0).</summary>
        public const string FirstDataFileName = "NEUR0000.DF1";

        /// <summary>Second data file of the recording (file index 1).</summary>
        public const string SecondDataFileName = "NEUR0001.DF1";

        /// <summary>Every file WriteAll writes, in name order.</summary>
        public static readonly string[] FileNames = { OldLogFileName, EventFileName, FirstDataFileName, SecondDataFileName };

        /// <summary>T1: "Started recording" in EVENT000 and the first record of NEUR0000 (09:05:00.000).</summary>
        public static readonly uint RecordingStartMs = Ms(9, 5, 0, 0);

        /// <summary>T2: the file start that opens NEUR0001 (09:10:00.000).</summary>
        public static readonly uint SecondFileStartMs = Ms(9, 10, 0, 0);

        /// <summary>T3: "Stopped recording" in EVENT000 and the last record of NEUR0001 (09:15:00.000).</summary>
        public static readonly uint RecordingStopMs = Ms(9, 15, 0, 0);

        /// <summary>Free text; a whole number of 8-byte lines, so the old log needs no padding.</summary>
        public const string FreeText = "Mouse 7 placed in arena ";

        /// <summary>Continuation of FreeText; the readers join the two into one row.</summary>
        public const string FreeTextContinuation = "and door closed.";

        // Old format: a header line ends in this byte, times are 1/16 ms ticks, and the log ends
        // in zero lines (the reader stops after 512 in a row and must not run past the file end).
        private const byte OldHeaderLineMark = 0x1D;
        private const uint OldTicksPerMs = 16;
        private const int OldEndZeroLines = 520;
        private const uint OldHeaderEndValue = 0xF5FFFFFF;

        // New format: block header id, event record marker ("YYYY"), ticks per millisecond.
        private const long BlockConstId = 1311862289879044335;
        private const uint RecordMarker = 1499027801;
        private const ulong NewTicksPerMs = 600000;
        private const int BlockHeaderSize = 108;
        private const int PartitionEntries = 7;
        private const uint EventDataPartitionType = 1;
        private const uint FileFormatId = 1;
        private const int BlockSize = 4096;

        /// <summary>
        /// Small on purpose, so that the files hold several blocks and records run on from one
        /// block's event partition into the next.
        /// </summary>
        private const int EventPartitionSize = 256;

        // Parameter zones (ParamZones) and the indices used here.
        private const byte SystemZone = 0;
        private const byte DataStreamerZone = 2;
        private const byte ChannelZone = 7;
        private const byte LedZone = 14;
        private const byte EndZone = 0xFF;
        private const byte EndIndex = 0xFF;
        private const byte AdcPeriodIndex = 0;
        private const byte AdcResolutionIndex = 1;
        private const byte SettleCheckIndex = 5;
        private const byte BwSelIndex = 13;
        private const byte LedStatusIndex = 3;
        private const byte ChannelMapIndex = 0xFF;

        private const uint MouseDeviceId = 12345679;
        private const ushort ChannelCount = 16;
        private const uint SamplingPeriodValue = 50000000;   // 50000000 / 1e6 * 16 channels = 800 us
        private const uint AdcResolutionValue = 195;         // 0.195 uV
        private const uint RadioFrequencyHz = 915000000;
        private const uint StandardRangeRate = 2;
        public const byte FlightMode = 2;
        public const byte RecordingFlag = 2;

        /// <summary>
        /// Creates folder if needed and writes LOG.NLE, EVENT000.DF1, NEUR0000.DF1 and
        /// NEUR0001.DF1 into it, replacing files of the same names.
        /// </summary>
        public static void WriteAll(string folder)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, OldLogFileName), BuildOldLog());
            File.WriteAllBytes(Path.Combine(folder, EventFileName), BuildEventFile());
            File.WriteAllBytes(Path.Combine(folder, FirstDataFileName), BuildFirstDataFile());
            File.WriteAllBytes(Path.Combine(folder, SecondDataFileName), BuildSecondDataFile());
        }

        #region Old format

        /// <summary>
        /// LOG.NLE: header entries, then the events of one day with a recording from 10:01 to
        /// 10:04, then the zero lines that end the log.
        /// </summary>
        private static byte[] BuildOldLog()
        {
            return Build(w =>
            {
                OldHeaderEntry(w, 0x00, 0x00, MouseDeviceId);        // device id: 16 channels
                OldHeaderEntry(w, 0x01, 0x00, 1000000);              // stimulator clock period
                OldHeaderEntry(w, 0x01, 0x01, 1000000);              // DAC resolution
                OldHeaderEntry(w, DataStreamerZone, AdcPeriodIndex, SamplingPeriodValue);
                OldHeaderEntry(w, DataStreamerZone, AdcResolutionIndex, AdcResolutionValue);
                OldHeaderEntry(w, 0xFF, 0xFF, OldHeaderEndValue);

                // Startup: payload is the radio frequency in Hz and the data-rate code.
                OldEvent(w, 'Z', Ms(10, 0, 0, 0), 0, Build(p =>
                {
                    p.Write(RadioFrequencyHz);
                    p.Write(StandardRangeRate);
                }));
                OldEvent(w, 'L', Ms(10, 0, 5, 0), 1);                 // Red-LED on
                OldEvent(w, 'T', Ms(10, 0, 10, 0), 0, OldText(FreeText));
                OldEvent(w, 'D', Ms(10, 0, 10, 0), 0, OldText(FreeTextContinuation));

                // Mode change: parameters hold the new mode (low byte) and recording state (high
                // byte), payload bytes 0 and 1 the mode and state before the change.
                OldEvent(w, 'M', Ms(10, 1, 0, 0), OldModeParameters(FlightMode, RecordingFlag), OldModeBefore(FlightMode, 0));
                OldEvent(w, 'N', Ms(10, 1, 0, 0), 0, OldRecordingParameters());
                OldEvent(w, 'F', Ms(10, 1, 0, 0), 1);                 // file index 1

                // Digital in: parameters hold the zero-based pin (low byte) and the edge (high
                // byte: 1 rising, 0 falling).
                OldEvent(w, 'I', Ms(10, 2, 0, 0), OldPinParameters(0, 1));
                OldEvent(w, 'I', Ms(10, 2, 0, 500), OldPinParameters(0, 0));
                OldEvent(w, 'I', Ms(10, 2, 1, 0), OldPinParameters(1, 1));
                OldEvent(w, 'I', Ms(10, 2, 1, 250), OldPinParameters(1, 0));

                // Din status takes its time from payload bytes 0-7 (1/16 ms ticks), then the
                // port levels and the mask of inputs with an event: pin 1 rose, pin 2 fell.
                uint dinStatusMs = Ms(10, 2, 2, 0);
                OldEvent(w, 'W', dinStatusMs, 0, Build(p =>
                {
                    p.Write((ulong)dinStatusMs * OldTicksPerMs);
                    p.Write(0x00000001u);
                    p.Write(0x00000003u);
                }));
                OldEvent(w, 'L', Ms(10, 2, 30, 0), 0);                // Red-LED off

                // Two warnings 20 ms apart stay warnings. Word 0 is the warning code (0: data
                // buffer nearly full); word 1 is not shown and keeps the line from being all zero.
                OldEvent(w, 'w', Ms(10, 3, 0, 0), 0, OldWarning());
                OldEvent(w, 'w', Ms(10, 3, 0, 20), 0, OldWarning());
                OldEvent(w, 'M', Ms(10, 4, 0, 0), OldModeParameters(FlightMode, 0), OldModeBefore(FlightMode, RecordingFlag));

                // A lone warning, minutes from any other, is shown as Information.
                OldEvent(w, 'w', Ms(10, 10, 0, 0), 0, OldWarning());

                for (int i = 0; i < OldEndZeroLines; i++)
                {
                    w.Write(0UL);
                }
            });
        }

        /// <summary>
        /// One 6-byte header entry: two id bytes and a 4-byte value.
        /// </summary>
        private static void OldHeaderEntry(BinaryWriter w, byte id1, byte id2, uint value)
        {
            w.Write(id1);
            w.Write(id2);
            w.Write(value);
        }

        /// <summary>
        /// One old-format record: the 8-byte header line (time in 1/16 ms ticks, parameters,
        /// type, 0x1D), then the payload in 8-byte lines. A payload line must not end in 0x1D or
        /// be all zero, or the reader would take it for the next record or the end of the log.
        /// </summary>
        private static void OldEvent(BinaryWriter w, char type, uint ms, ushort parameters, byte[] payload = null)
        {
            payload = payload ?? new byte[0];
            if (payload.Length % 8 != 0)
            {
                throw new ArgumentException("Old-format payloads are whole 8-byte lines.", nameof(payload));
            }
            for (int line = 0; line < payload.Length; line += 8)
            {
                if (payload[line + 7] == OldHeaderLineMark || payload.Skip(line).Take(8).All(b => b == 0))
                {
                    throw new ArgumentException("Payload line " + (line / 8) + " of record '" + type + "' would end the record.", nameof(payload));
                }
            }

            w.Write(ms * OldTicksPerMs);
            w.Write(parameters);
            w.Write((byte)type);
            w.Write(OldHeaderLineMark);
            w.Write(payload);
        }

        /// <summary>
        /// Text payload: ASCII, padded with spaces to whole lines.
        /// </summary>
        private static byte[] OldText(string text)
        {
            return Encoding.ASCII.GetBytes(text.PadRight((text.Length + 7) / 8 * 8));
        }

        private static ushort OldModeParameters(byte mode, byte recordingState)
        {
            return (ushort)(mode | (recordingState << 8));
        }

        private static byte[] OldModeBefore(byte mode, byte recordingState)
        {
            return new byte[] { mode, recordingState, 0, 0, 0, 0, 0, 0 };
        }

        private static ushort OldPinParameters(byte zeroBasedPin, byte edge)
        {
            return (ushort)(zeroBasedPin | (edge << 8));
        }

        private static byte[] OldWarning()
        {
            return new byte[] { 0, 0, 1, 0, 0, 0, 0, 0 };
        }

        /// <summary>
        /// Recording parameters as 16-bit words: 6-byte rows (zone, index, value), then the
        /// channel gains (id 0x07, 0xFF and one byte per channel), padded with 0xFF to whole lines
        /// (a 0x0000 word would parse as a parameter).
        /// </summary>
        private static byte[] OldRecordingParameters()
        {
            byte[] rows = Build(w =>
            {
                ParamRow(w, DataStreamerZone, AdcPeriodIndex, SamplingPeriodValue);
                ParamRow(w, DataStreamerZone, AdcResolutionIndex, AdcResolutionValue);
                w.Write(ChannelZone);
                w.Write((byte)0xFF);
                for (int channel = 0; channel < ChannelCount; channel++)
                {
                    w.Write((byte)1);                               // gain setting 1
                }
            });
            byte[] padded = Enumerable.Repeat((byte)0xFF, (rows.Length + 7) / 8 * 8).ToArray();
            rows.CopyTo(padded, 0);
            return padded;
        }

        #endregion

        #region New format

        /// <summary>
        /// EVENT000.DF1: the events outside the recording, ending with its start (T1) and stop
        /// (T3).
        /// </summary>
        private static byte[] BuildEventFile()
        {
            return BuildBlockFile(
                NewRecord('Z', Ms(9, 0, 0, 0), Build(w =>
                {
                    w.Write(RadioFrequencyHz);
                    w.Write(StandardRangeRate);
                    w.Write(MouseDeviceId);
                    w.Write(3u);                                     // hardware version: MouseLog-16V
                    w.Write(0u);                                     // headstage
                    w.Write(2010u);                                  // software version
                    w.Write(42u);                                    // module id
                    w.Write(1u);                                     // last file written
                })),
                NewRecord('L', Ms(9, 0, 5, 0), UShort(1)),           // first LED on
                NewRecord('T', Ms(9, 0, 10, 0), Encoding.UTF8.GetBytes(FreeText)),
                NewRecord('D', Ms(9, 0, 10, 0), Encoding.UTF8.GetBytes(FreeTextContinuation)),
                NewRecord('w', Ms(9, 1, 0, 0), UShort(0)),           // lone warning
                NewRecord('M', RecordingStartMs, ModeChange(FlightMode, 0, FlightMode, RecordingFlag)),
                NewRecord('M', RecordingStopMs, ModeChange(FlightMode, RecordingFlag, FlightMode, 0)));
        }

        /// <summary>
        /// NEUR0000.DF1: data file 0, from T1. Its recording parameters come before its file
        /// start, as the reader's file-index pass expects.
        /// </summary>
        private static byte[] BuildFirstDataFile()
        {
            return BuildBlockFile(
                NewRecord('M', RecordingStartMs, ModeChange(FlightMode, 0, FlightMode, RecordingFlag)),
                NewRecord('N', RecordingStartMs, Build(w =>
                {
                    ParamRow(w, DataStreamerZone, BwSelIndex, 1);    // Low Cutoff Frequency = 300Hz
                    ParamRow(w, DataStreamerZone, SettleCheckIndex, 1);
                    ParamRow(w, LedZone, LedStatusIndex, 2);         // Red-LED Status = Pulsed
                    EndRow(w);
                })),
                NewRecord('F', RecordingStartMs, FileStart(0)),
                NewRecord('I', Ms(9, 6, 0, 0), new byte[] { 0, 1 }),  // pin 1 rising
                NewRecord('I', Ms(9, 6, 0, 500), new byte[] { 0, 0 }), // pin 1 falling
                NewRecord('I', Ms(9, 6, 1, 0), new byte[] { 1, 1 }),  // pin 2 rising
                NewRecord('I', Ms(9, 6, 1, 250), new byte[] { 1, 0 }), // pin 2 falling
                NewRecord('W', Ms(9, 6, 2, 0), Build(w =>
                {
                    w.Write(0x00000001u);                           // port levels: pin 1 high
                    w.Write(0x00000003u);                           // events on pins 1 and 2
                })),
                NewRecord('w', Ms(9, 7, 0, 0), UShort(0)),
                NewRecord('w', Ms(9, 7, 0, 20), UShort(0)));
        }

        /// <summary>
        /// NEUR0001.DF1: data file 1, from T2 to the stop of the recording at T3.
        /// </summary>
        private static byte[] BuildSecondDataFile()
        {
            return BuildBlockFile(
                NewRecord('F', SecondFileStartMs, FileStart(1)),
                NewRecord('L', Ms(9, 10, 30, 0), UShort(0)),         // first LED off
                NewRecord('M', RecordingStopMs, ModeChange(FlightMode, RecordingFlag, FlightMode, 0)));
        }

        /// <summary>
        /// One event record: marker, record length (from the marker), type, 0, ticks (600000
        /// per ms), then the details.
        /// </summary>
        public static byte[] NewRecord(char type, uint ms, byte[] details)
        {
            return Build(w =>
            {
                w.Write(RecordMarker);
                w.Write(checked((ushort)(16 + details.Length)));
                w.Write((byte)type);
                w.Write((byte)0);
                w.Write(ms * NewTicksPerMs);
                w.Write(details);
            });
        }

        /// <summary>
        /// File-start details: FAT date, file index, channel count, parameter rows ended by the
        /// end row, then the channel map (zone 7, index 255, one ushort per channel, 0xFFFF).
        /// </summary>
        public static byte[] FileStart(ushort fileIndex)
        {
            return Build(w =>
            {
                w.Write(FatDate(2024, 3, 15));
                w.Write(fileIndex);
                w.Write(ChannelCount);
                ParamRow(w, DataStreamerZone, AdcPeriodIndex, SamplingPeriodValue);
                ParamRow(w, DataStreamerZone, AdcResolutionIndex, AdcResolutionValue);
                EndRow(w);
                w.Write(ChannelZone);
                w.Write(ChannelMapIndex);
                for (ushort channel = 0; channel < ChannelCount; channel++)
                {
                    w.Write(channel);
                }
                w.Write((ushort)0xFFFF);
            });
        }

        /// <summary>
        /// Mode-change details: current mode and flags, next mode and flags (flag 2 = recording).
        /// </summary>
        public static byte[] ModeChange(byte currentMode, byte currentFlags, byte nextMode, byte nextFlags)
        {
            return new[] { currentMode, currentFlags, nextMode, nextFlags };
        }

        /// <summary>
        /// Lays the records end to end in the event partitions of as many blocks as they need.
        /// Each block is a 108-byte header (id, format, block size, timestamp, then 7 partition
        /// entries of type, offset and size, only the first used), the event partition at 108
        /// and zeros to the block end.
        /// </summary>
        public static byte[] BuildBlockFile(params byte[][] records)
        {
            byte[] events = records.SelectMany(r => r).ToArray();
            CheckMarkers(events, records);

            uint timeStampMs = (uint)(BitConverter.ToUInt64(records[0], 8) / NewTicksPerMs);
            int blockCount = Math.Max(1, (events.Length + EventPartitionSize - 1) / EventPartitionSize);
            return Build(w =>
            {
                for (int block = 0; block < blockCount; block++)
                {
                    w.Write(BlockConstId);
                    w.Write(FileFormatId);
                    w.Write((uint)BlockSize);
                    w.Write(timeStampMs);
                    w.Write(0u);
                    w.Write(EventDataPartitionType);
                    w.Write((uint)BlockHeaderSize);
                    w.Write((uint)EventPartitionSize);
                    w.Write(new byte[(PartitionEntries - 1) * 12]);

                    byte[] partition = new byte[BlockSize - BlockHeaderSize];
                    int start = block * EventPartitionSize;
                    Array.Copy(events, start, partition, 0, Math.Min(EventPartitionSize, events.Length - start));
                    w.Write(partition);
                }
            });
        }

        /// <summary>
        /// The reader finds records by searching for the marker bytes, so the marker must occur
        /// exactly at the record starts (a record length of 89, for example, would add a stray
        /// match one byte in).
        /// </summary>
        private static void CheckMarkers(byte[] events, byte[][] records)
        {
            byte[] marker = BitConverter.GetBytes(RecordMarker);
            var found = new List<int>();
            for (int i = 0; i + marker.Length <= events.Length; i++)
            {
                if (events.Skip(i).Take(marker.Length).SequenceEqual(marker))
                {
                    found.Add(i);
                }
            }

            var starts = new List<int>();
            int offset = 0;
            foreach (byte[] record in records)
            {
                starts.Add(offset);
                offset += record.Length;
            }

            if (!found.SequenceEqual(starts))
            {
                throw new InvalidOperationException("A record holds the record marker bytes; the reader would split it.");
            }
        }

        #endregion

        #region Shared helpers

        /// <summary>
        /// One 6-byte parameter row: zone, index, 4-byte value.
        /// </summary>
        private static void ParamRow(BinaryWriter w, byte zone, byte index, uint value)
        {
            w.Write(zone);
            w.Write(index);
            w.Write(value);
        }

        /// <summary>
        /// The row that ends a parameter list: zone 0xFF, index 0xFF, value 0xFFFFFFFF.
        /// </summary>
        private static void EndRow(BinaryWriter w)
        {
            ParamRow(w, EndZone, EndIndex, 0xFFFFFFFF);
        }

        public static byte[] UShort(ushort value)
        {
            return BitConverter.GetBytes(value);
        }

        /// <summary>
        /// FAT date: day | month &lt;&lt; 5 | (year - 1980) &lt;&lt; 9.
        /// </summary>
        private static uint FatDate(int year, int month, int day)
        {
            return (uint)(day | (month << 5) | ((year - 1980) << 9));
        }

        /// <summary>
        /// Milliseconds from midnight.
        /// </summary>
        public static uint Ms(int hours, int minutes, int seconds, int milliseconds)
        {
            return (uint)((((hours * 60) + minutes) * 60 + seconds) * 1000 + milliseconds);
        }

        /// <summary>
        /// Runs write on a little-endian BinaryWriter and returns the bytes written.
        /// </summary>
        public static byte[] Build(Action<BinaryWriter> write)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream))
                {
                    write(writer);
                }
                return stream.ToArray();
            }
        }

        #endregion
    }
}

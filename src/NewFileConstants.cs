/*
 * Byte offsets, sizes and codes for reading block format files. A block header places its fields
 * back to back, so each start index is derived from the previous start plus its width. Event
 * records have their own header followed by parameters, and the nested static classes give the
 * field offsets for each record kind within its own area. The remaining members give the mode and
 * switch codes, the file byte size and the default block size.
 */
using System;

namespace Event_File_Reader_9_2
{
    internal class NewFileConstants // for block file format
    {
        /// <summary>
        /// The constant identifier held in the first ConstIdNumBytes bytes of a block header.
        /// </summary>
        internal const long ConstId = 1311862289879044335;
        internal const int ConstIdStartIndex = 0;
        internal const int ConstIdNumBytes = 8;

        /// <summary>
        /// Each start index is the previous start plus its width, so changing a width moves every
        /// later field.
        /// </summary>
        internal const int FileFormatStartIndex = ConstIdStartIndex + ConstIdNumBytes;      // 8
        internal const int FileFormatNumBytes = 4;

        internal const int BlockSizeStartIndex = FileFormatStartIndex + FileFormatNumBytes; // 12
        internal const int BlockSizeNumBytes = 4;   // (default 64KB)

        internal const int TimeStampStartIndex = BlockSizeStartIndex + BlockSizeNumBytes;   // 16
        internal const int TimeStampNumBytes = 4;

        /// <summary>
        /// Fixed at 24 rather than derived: the timestamp ends at byte 20, which leaves bytes 20 to
        /// 23 unnamed.
        /// </summary>
        internal const int PartitionInformationStartIndex = 24;
        internal const int PartitionInformationNumBytes = 84;

        /// <summary>
        /// 24 + 84 = 108 bytes, the full size of a block header.
        /// </summary>
        internal const int SizeOfBlockHeader = PartitionInformationStartIndex + PartitionInformationNumBytes;

        /// <summary>
        /// This counts UInt32 values, so one structure takes 3 × 4 = 12 bytes, and the 84 bytes of
        /// partition information equal seven such structures.
        /// </summary>
        internal const int SizeOfDataStructureAsUInt32 = 3;

        /// <summary>
        /// Index of each value inside one three-value structure; multiplying by 4 gives a byte
        /// offset, which puts PartitionSize at byte 8.
        /// </summary>
        internal static class DataStruct
        {
            internal const int DataTypeIndex = 0;
            internal const int PartitionStart = 1;
            internal const int PartitionSize = 2;
        }

        /// <summary>
        /// Implicit values 0 to 8 in the listed order, with NoData as 0; inserting a member
        /// renumbers every later one.
        /// </summary>
        internal enum DataType
        {
            NoData,
            EventData,
            NeuralData,
            MotionSensor,
            Audio,
            NeuralFeatureExtraction,
            LFP,
            GPS,
            MultipleMagnetometer
        }

        public static class EventFile
        {
            public static class EventHeader
            {
                internal const int ConstIdOffset = 0;
                internal const int ConstIdNumBytes = 4;

                /// <summary>
                /// The value expected in the ConstIdNumBytes bytes at ConstIdOffset of each event
                /// header.
                /// </summary>
                internal const int EventStartConstId = 1499027801;

                internal const int EventRecordSizeOffset = ConstIdOffset + ConstIdNumBytes; // 4
                internal const int EventRecordSizeNumBytes = 2;

                internal const int DescriptorByteOffset = EventRecordSizeOffset + EventRecordSizeNumBytes; // 6

                /// <summary>
                /// The descriptor area is 2 bytes wide and the timestamp 8 bytes, which puts the
                /// parameters at byte 16.
                /// </summary>
                internal const int TimeStampOffset = DescriptorByteOffset + 2;  // 8
                internal const int EventParametersOffset = TimeStampOffset + 8; // 16
                internal const int TimeStampFactor = 16;
            }

            public static class NewFile
            {
                internal const int DateOffset = 0; // datetime
                internal const int DateNumBytes = 4;

                internal const int FileNumberOffset = DateOffset + DateNumBytes; // File number
                internal const int FileNumberNumBytes = 2;

                internal const int NumberOfChannelsOffset = FileNumberOffset + FileNumberNumBytes; // Number of channels
                internal const int NumberOfChannelsNumBytes = 2;

                internal const int ParametersOffset = NumberOfChannelsOffset + NumberOfChannelsNumBytes; // 8

                internal const int ZoneOffsetInParameter = 0;
                internal const int ZoneNumBytes = 1;
                internal const int IndexOffsetInParameter = ZoneOffsetInParameter + ZoneNumBytes; // 1
                internal const int IndexNumBytes = 1;
                internal const int ValueOffsetInParameter = IndexOffsetInParameter + IndexNumBytes; // 2
                internal const int ValueNumBytes = 4;

                /// <summary>
                /// This equals ZoneNumBytes + IndexNumBytes + ValueNumBytes = 1 + 1 + 4, so
                /// parameter n, counted from 0, begins at ParametersOffset + 6n; for example, n = 2
                /// begins at byte 20.
                /// </summary>
                internal const int SizeOfParameterInBytes = 6;
            }

            public static class RecordingParameters // RP
            {
                /// <summary>
                /// Zone, index and value use the same layout as one NewFile parameter: byte 0, byte
                /// 1, then bytes 2 to 5.
                /// </summary>
                internal const int ZoneOffset = 0;
                internal const int ZoneNumBytes = 1;

                internal const int IndexOffset = ZoneOffset + ZoneNumBytes;
                internal const int IndexNumBytes = 1;

                internal const int ValueOffset = IndexOffset + IndexNumBytes;
                internal const int ValueNumBytes = 4;
            }

            public static class ModeChangeParameters // CM
            {
                /// <summary>
                /// One byte for each field: old mode, old switch state, new mode and new switch
                /// state.
                /// </summary>
                internal const int OldModeOffset = 0;
                internal const int OldSwitchStateOffset = 1;
                internal const int NewModeOffset = 2;
                internal const int NewSwitchStateOffset = 3;
            }

            public static class ParameterChangeParams // PC
            {
                /// <summary>
                /// The offsets give 4-byte new and old values, followed by one zone byte at 8 and
                /// one index byte at 9.
                /// </summary>
                internal const int NewValueOffset = 0;
                internal const int OldValueOffset = 4;
                internal const int ZoneOffset = 8;
                internal const int IndexOffset = 9;
            }

            public static class StartupEventParameters // ST
            {
                /// <summary>
                /// Eight fields that start every 4 bytes, from 0 up to 28.
                /// </summary>
                internal const int RfFrequencyOffset = 0;
                internal const int RfDatarateOffset = 4;
                internal const int DeviceTypeOffset = 8;
                internal const int HardwareVersionOffset = 12;
                internal const int HeadStageOffset = 16;
                internal const int SoftwareVersionOffset = 20;
                internal const int ModuleIdOffset = 24;
                internal const int LastFileWrittenOffset = 28;
            }

            public static class StimulusEventParameters
            {
                /// <summary>
                /// Four 2-byte fields at 0, 2, 4 and 6, then single positions for the mux byte at 8
                /// and the pulse count at 9.
                /// </summary>
                internal const int PhaseWidthOffset = 0;
                internal const int PulsePeriodOffset = 2;
                internal const int AmpAOffset = 4;
                internal const int AmpBOffset = 6;
                internal const int MuxByteOffset = 8;
                internal const int PulseCountOffset = 9;
            }

            public static class EventStrings
            {
                internal const string StartRecordingString = "Started recording";
                internal const string StoppedRecordingString = "Stopped recording";
                internal const string ModeChangeString = "Mode change";
                internal const string EventLoggingString = "Event logging error";
            }

            public static class MotionSensorConstants
            {
                internal const float Gravity = 9.8f; // m/s^2
            }
        }

        /// <summary>
        /// Values 0 to 5 in the same order as Modes.
        /// </summary>
        internal enum OperatingMode
        {
            rm_undefined,
            rm_startup,
            rm_flight,
            rm_monitor,
            rm_readback,
            rm_powersave
        }

        /// <summary>
        /// Flag values combine bitwise: for example, sb_stimulator | sb_led = 5, and none, 0, means
        /// no bit is set.
        /// </summary>
        [Flags]
        public enum Switches
        {
            none = 0,
            sb_stimulator = 1,
            sb_flashstreamer = 2,
            sb_led = 4
        }

        /// <summary>
        /// 2 to the 24th = 16,777,216. Math.Pow computes it as a double, and the cast to uint keeps
        /// it exact for this power of two.
        /// </summary>
        internal static readonly uint BytesInFile = (uint) Math.Pow(2, 24);

        /// <summary>
        /// 0x10000 = 65,536 bytes.
        /// </summary>
        internal const int DefaultBlockSize = 0x00_01_00_00;  // 64KB
    
        /// <summary>
        /// The same value, 16, as EventHeader.TimeStampFactor.
        /// </summary>
        internal const int MsDivision = 16;
    }
}

/*
 * Checks EventDisplaySettings, which holds the record-type and per-pin filter state. Each test
 * starts from a default settings file written to a fresh folder and read back. It then either
 * round-trips changes through that ini file, relabels warnings by their timing, or filters
 * digital-input details by pin edge and name. Records are built directly, so no log file is
 * parsed.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Event_File_Reader_9_2.Tests
{
    public class DisplaySettingsTests
    {
        /// <summary>
        /// Writes the default file and reads it back, so the test fails at once if the defaults
        /// cannot be parsed. The path is returned so a test can rewrite the same file.
        /// </summary>
        private static EventDisplaySettings DefaultSettings(out string path)
        {
            path = Path.Combine(TestFiles.NewFolder(), "Settings.ini");
            var settings = new EventDisplaySettings();
            settings.CreateDefaultSettingsFile(path);
            Assert.True(settings.ReadSettingsFromFile(path));
            return settings;
        }

        private static EventRecord Record(LogRecordFormats type, double ms, string details = "")
        {
            // EventType is decoded from the format's character, so it carries the same text a
            // parsed record would, for example "Red-LED event" for LedRecord.
            return new EventRecord { EventTypeLogRecord = type, EventType = EventParser.DecodeEventType((char)type), TimeMsFromMidnight = ms, Details = details };
        }

        [Fact]
        public void SettingsFileKeepsChangesAndRejectsCorruptedValues()
        {
            EventDisplaySettings settings = DefaultSettings(out string path);
            settings.SetPropertyFromEnum(LogRecordFormats.LedRecord, false);
            settings.InformationRecord = false;
            settings.SetPinStatus(1, RiseFallStatus.Rise);
            settings.SetPinName(1, "Lever");
            settings.WriteSettingsToIniFile(path);

            var reread = new EventDisplaySettings();
            Assert.True(reread.ReadSettingsFromFile(path));
            Assert.False(reread.RetrieveStatusFromRecordType(LogRecordFormats.LedRecord));
            Assert.True(reread.RetrieveStatusFromRecordType(LogRecordFormats.IrLedRecord));
            Assert.False(reread.InformationRecord);
            Assert.Equal(RiseFallStatus.Rise, reread.RiseFallPinStatus[1]);
            // Pin index 0 was never changed, so it keeps the default Both after the round trip.
            Assert.Equal(RiseFallStatus.Both, reread.RiseFallPinStatus[0]);
            Assert.Equal("Lever", reread.PinNames[1]);

            // Only the LED line holds "LedRecord=False"; IrLedRecord is still True, so its line
            // does not match. One unparsable boolean makes the whole read return false.
            File.WriteAllText(path, File.ReadAllText(path).Replace("LedRecord=False", "LedRecord=maybe"));
            Assert.False(new EventDisplaySettings().ReadSettingsFromFile(path));
        }

        [Fact]
        public void LoneWarningBecomesInformation()
        {
            EventDisplaySettings settings = DefaultSettings(out _);
            var records = new List<EventRecord>
            {
                Record(LogRecordFormats.WarningRecord, 1000),
                Record(LogRecordFormats.WarningRecord, 1020),
                Record(LogRecordFormats.LedRecord, 1030),
                Record(LogRecordFormats.WarningRecord, 90000)
            };

            // The two warnings 20 ms apart stay Warning. The one at 90000 ms has no other warning
            // near it and becomes Information. The LED record between them is left alone.
            settings.SetWarningsInfo(records);

            Assert.Equal(new[] { "Warning", "Warning", "Red-LED event", "Information" }, records.ConvertAll(x => x.EventType));
        }

        [Fact]
        public void DinFilterKeepsChosenEdgesWithPinNames()
        {
            EventDisplaySettings settings = DefaultSettings(out _);
            // Pin index 0 is the one reported as "pin number 1", and its name Lever replaces the
            // placeholder after that edge. Index 1 (pin number 2) keeps only rising edges, so its
            // falling edge is dropped.
            settings.SetPinStatus(0, RiseFallStatus.Rise);
            settings.SetPinName(0, "Lever");
            settings.SetPinStatus(1, RiseFallStatus.Rise);
            EventRecord status = Record(LogRecordFormats.DinStatusRecord, 0,
                "Digital input port status = 0x00000001; Digital input event status = 0x00000003;" +
                " Digital in rising edge on pin number 1. Event name: ____; Digital in falling edge on pin number 2. Event name: ____;");

            string shown = settings.FilterDinEvent(status, true);
            string hidden = settings.FilterDinEvent(Record(LogRecordFormats.PulseIRecord, 0, "Digital in falling edge on pin number 1"), true);
            string kept = settings.FilterDinEvent(Record(LogRecordFormats.PulseIRecord, 0, "Digital in rising edge on pin number 1"), true);

            Assert.Contains("rising edge on pin number 1. Event name: Lever;", shown);
            Assert.DoesNotContain("pin number 2", shown);
            Assert.Equal("", hidden);
            Assert.Equal("Digital in rising edge on pin number 1; Event name: Lever;", kept);
        }
    }
}

/*
 * Writes a list of event records to a delimited text file. The first record supplies only a header
 * line, a fixed column heading follows it, and each later record becomes one row if
 * GetDetailsToWrite returns text for it. GetDetailsToWrite applies the display settings, and its
 * null result drops the row. The delimiter picks both the heading and the row format, and any
 * value other than Tab gets the comma form. A write failure is reported on the console or in a
 * message box, depending on the run type, and is recorded in the shared ErrorCodeClass that
 * callers check afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Event_File_Reader_9_2
{
    static class CSVWriter
    {
        /// <summary>
        /// Precondition: eventRecords must hold at least one record, because index 0 is read for
        /// the header, and that first record is never written as a row. ErrorStatus is only
        /// assigned on failure, so a value set before this call stays as it was when the write
        /// succeeds.
        /// </summary>
        internal static void WriteToCSVFile(string fullFilePath, List<EventRecord> eventRecords, EventDisplaySettings eventDisplaySettings, ProgramRunType programRunType, ErrorCodeClass errorCodeClass, Delimiter delimiter = Delimiter.Comma)
        {
            string directoryPath = Path.GetDirectoryName(fullFilePath); // unused
            // Declared outside the try so that the finally block can dispose it; it stays null if
            // the constructor throws.
            StreamWriter sw = null;
            try
            {
                // A StreamWriter built from a path replaces any existing file at that path rather
                // than appending to it.
                sw = new StreamWriter(fullFilePath);

                // write general information
                sw.WriteLine(eventRecords[0].Header);

                // write column heading
                sw.WriteLine(AssembleColumnHeaderToWrite(delimiter));



                // write sorted rows out to csv file
                for (int i = 1; i < eventRecords.Count; i++)
                {
                    // The loop starts at index 1 because record 0 only supplies the header line
                    // written above.
                    var eventRecord = eventRecords[i];
                    string details = GetDetailsToWrite(eventRecord, eventDisplaySettings);
                    // A null result means the display settings hide this record, so no row is
                    // written for it.
                    if (details != null)
                    {
                        // write all those that are selected
                        string rowValueSeparatedByComma = AssembleRowToWrite(delimiter, eventRecord, details);
                        sw.WriteLine(rowValueSeparatedByComma);
                        // Each row is flushed as soon as it is written instead of waiting for the
                        // writer to close.
                        sw.Flush();
                    }
                }
            }
            catch (UnauthorizedAccessException) // File is read only
            {
                // The attributes are read only to tell a read-only file apart from other access
                // denials in the message.
                var attributes = new FileInfo(fullFilePath).Attributes;
                // A command-line run prints to the console, and a window run shows a message box
                // instead.
                if (programRunType == ProgramRunType.CommandLine)
                {
                    Console.WriteLine(
                        "UnAuthorizedAccessException: Unable to access file.");
                    if ((attributes & FileAttributes.ReadOnly) > 0)
                    {
                        Console.WriteLine("The file is read-only.");
                    }
                }
                else
                {
                    if ((attributes & FileAttributes.ReadOnly) > 0)
                    {
                        MessageBox.Show("UnAuthorizedAccessException: Unable to access file. The file is read-only", "UnauthorizedAccessAcception"
                            , MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        MessageBox.Show("UnAuthorizedAccessException: Unable to access file.", "UnauthorizedAccessAcception"
                            , MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                // Callers look for this status to tell that the CSV was not written.
                errorCodeClass.ErrorStatus = ErrorStatus.FailedToWriteToCSV;
            }
            catch (IOException) // the process cannot access the file because it is being used by another process
            {
                string writeFailedDueToFileInUse = String.Format(
                    "The process cannot access the file {0} because it is being used by another process.",
                    fullFilePath);
                // Only a command-line run prints this message; in a window run the failure is
                // recorded in ErrorStatus and no message box is shown.
                if (programRunType == ProgramRunType.CommandLine)
                {
                    Console.WriteLine(writeFailedDueToFileInUse);
                }
                errorCodeClass.ErrorStatus = ErrorStatus.FailedToWriteToCSV;
            }
            finally
            {
                // sw is null when the StreamWriter constructor failed; disposing closes the file
                // on every path, including after an exception.
                sw?.Dispose();
            }
        }

        /// <summary>
        /// The details text that the row of eventRecord is written with, or null when the settings
        /// hide the row. The main window shows the same rows.
        /// </summary>
        internal static string GetDetailsToWrite(EventRecord eventRecord, EventDisplaySettings eventDisplaySettings)
        {
            // The starting decision comes from the per-record-type visibility setting.
            bool displayRecord = eventDisplaySettings.RetrieveStatusFromRecordType(eventRecord.EventTypeLogRecord);

            // check information log in further details
            if (eventRecord.EventType.Equals(EventDisplaySettings.InfoString))
            {
                // A record whose EventType text equals InfoString follows the InformationRecord
                // flag alone, whatever its record type setting said.
                if (eventDisplaySettings.InformationRecord)
                {
                    displayRecord = true;
                }
                else
                {
                    displayRecord = false;
                }
            }
            // A digital-in status record gets its text from FilterDinEvent, which receives the
            // visibility decided so far, and an empty result means the row is hidden.
            if (eventRecord.EventTypeLogRecord == LogRecordFormats.DinStatusRecord)
            {
                string dinRecordToPrint = eventDisplaySettings.FilterDinEvent(eventRecord, displayRecord);
                return dinRecordToPrint.Equals("") ? null : dinRecordToPrint;
            }
            // A visible record with null Details gives an empty string, so its row is still
            // written with an empty details column; a hidden record gives null.
            return displayRecord ? eventRecord.Details ?? "" : null;
        }

        private static string AssembleColumnHeaderToWrite(Delimiter delimiter)
        {
            string columnHeaders;
            // Tab picks the tab heading, and Comma or any other value, including an undefined enum
            // value, picks the comma heading.
            switch (delimiter)
            {
                case Delimiter.Tab:
                    columnHeaders = "Event number\tTime stamp\tTime (ms from midnight)\tTime source\tEvent type\t details";
                    break;
                case Delimiter.Comma:
                default:
                    columnHeaders = "Event number, Time stamp, Time (ms from midnight), Time source, Event type, details";
                    break;
            }
            return columnHeaders;
        }

        /// <summary>
        /// The fields go in the same order as the heading. For example, with Comma, EventNumber 12,
        /// TimeMsFromMidnight 36903000 and details "x", the row reads
        /// 12,&lt;TimeStamp&gt;,36903000,&lt;TimeSource&gt;,&lt;EventType&gt;,x, with numbers
        /// formatted under the current culture.
        /// </summary>
        private static string AssembleRowToWrite(Delimiter delimiter, EventRecord eventRecord, string details)
        {
            string rowValueSeparatedByComma;
            
            switch (delimiter)
            {
                case Delimiter.Tab:
                    rowValueSeparatedByComma = string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}",
                        eventRecord.EventNumber, eventRecord.TimeStamp, eventRecord.TimeMsFromMidnight, eventRecord.TimeSource, eventRecord.EventType, details);
                    break;
                case Delimiter.Comma:
                default:
                    rowValueSeparatedByComma = string.Format("{0},{1},{2},{3},{4},{5}",
                        eventRecord.EventNumber, eventRecord.TimeStamp, eventRecord.TimeMsFromMidnight, eventRecord.TimeSource, eventRecord.EventType, details);
                    break;
            }
            return rowValueSeparatedByComma;
        }
    }
}

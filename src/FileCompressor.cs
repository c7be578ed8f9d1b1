using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Event_File_Reader_9_2
{
    /// <summary>
    /// Merges the event partitions of a set of new-format files into one block-format file, so
    /// that the events of a long recording load from a single file. The output has one 108-byte
    /// block header with a single event partition right after it, holding the event bytes of all
    /// inputs in input order.
    /// </summary>
    internal class FileCompressor
    {
        private readonly string[] fileNames;
        private readonly string writeToFile;

        /// <summary>
        /// Nothing is read or written until ProcessFiles runs.
        /// </summary>
        internal FileCompressor(string[] fileNames, string writeToFile)
        {
            this.fileNames = fileNames;
            this.writeToFile = writeToFile;
        }

        /// <summary>
        /// Reads the inputs in order and writes the merged file. After each input it reports that
        /// file's zero-based index. A cancellation is checked between files: it reports -1, returns
        /// Canceled and writes nothing. Otherwise it returns an ErrorStatus as int; the output is
        /// written only when every input was read.
        /// </summary>
        internal int ProcessFiles(IProgress<int> progress, CancellationToken token)
        {
            if (fileNames is null || fileNames.Length == 0)
            {
                return (int)ErrorStatus.InvalidFileCollection;
            }

            byte[] constIdBytes = BitConverter.GetBytes(NewFileConstants.ConstId);
            List<byte> eventBytes = new List<byte>(1000000);
            uint fileFormatId = 0;
            uint timeStampMsFromMidnight = 0;

            for (int i = 0; i < fileNames.Length; i++)
            {
                if (token.IsCancellationRequested)
                {
                    return ReportCanceled(progress);
                }

                ErrorStatus status = ReadEventBytes(fileNames[i], constIdBytes, eventBytes, out uint formatId, out uint timeStamp);
                if (status != ErrorStatus.Ok)
                {
                    return (int)status;
                }

                // The merged header carries the format id and start time of the first input.
                if (i == 0)
                {
                    fileFormatId = formatId;
                    timeStampMsFromMidnight = timeStamp;
                }

                progress?.Report(i);
            }

            if (token.IsCancellationRequested)
            {
                return ReportCanceled(progress);
            }

            return (int)WriteMergedFile(BuildBlockHeader(fileFormatId, timeStampMsFromMidnight, eventBytes.Count), eventBytes);
        }

        private static int ReportCanceled(IProgress<int> progress)
        {
            progress?.Report(-1);
            return (int)ErrorStatus.Canceled;
        }

        /// <summary>
        /// Appends the event partitions of every block in one file to eventBytes, the same way
        /// EventRecordSet.ExtractEventBytesBlockFormat reads a file: the blocks are found by their id
        /// and all of them are read with the first header's partition layout.
        /// </summary>
        private static ErrorStatus ReadEventBytes(string fileName, byte[] constIdBytes, List<byte> eventBytes, out uint fileFormatId, out uint timeStampMsFromMidnight)
        {
            fileFormatId = 0;
            timeStampMsFromMidnight = 0;

            if (!File.Exists(fileName))
            {
                return ErrorStatus.InputFileNotFound;
            }

            byte[] fileBytes;
            try
            {
                fileBytes = File.ReadAllBytes(fileName);
            }
            catch (UnauthorizedAccessException)
            {
                return ErrorStatus.UnauthorizedFileAccess;
            }
            catch (IOException)
            {
                // As in EventRecordSet, any other read failure is reported like a missing file.
                return ErrorStatus.InputFileNotFound;
            }

            List<int> blockStarts = fileBytes.FindSubarray(constIdBytes);

            // An id too close to the end for a whole header, or a header the parser rejects (a zero
            // block size), is no readable block either.
            if (blockStarts.Count == 0 || blockStarts[0] + NewFileConstants.SizeOfBlockHeader > fileBytes.Length)
            {
                return ErrorStatus.NoBlockHeadersFound;
            }

            NewFileParser parser = new NewFileParser();
            if (!parser.ParseBlockHeader(fileBytes.SubArray(blockStarts[0], NewFileConstants.SizeOfBlockHeader)))
            {
                return ErrorStatus.NoBlockHeadersFound;
            }

            List<byte> fileEventBytes;
            try
            {
                fileEventBytes = parser.ExtractEventsFromAllFileBytes(fileBytes, blockStarts);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is OverflowException)
            {
                // A block whose event partition runs past the end of the file, or a partition size
                // too large for an int. The loader would fail on it too, so the file has no block
                // that can be read whole.
                return ErrorStatus.NoBlockHeadersFound;
            }

            fileFormatId = BitConverter.ToUInt32(fileBytes, blockStarts[0] + NewFileConstants.FileFormatStartIndex);
            timeStampMsFromMidnight = parser.TimeStampMsFromMidnight;
            eventBytes.AddRange(fileEventBytes);

            return ErrorStatus.Ok;
        }

        /// <summary>
        /// Builds the one header of the merged file: const id, format id, block size, timestamp and
        /// a single event partition (type 1) of eventDataSize bytes at offset 108. The block size is
        /// the header plus the partition, so the whole file is one block and the loader reads the
        /// whole partition. Bytes 20 to 23 and the other six partition entries stay zero (NoData).
        /// </summary>
        private static byte[] BuildBlockHeader(uint fileFormatId, uint timeStampMsFromMidnight, int eventDataSize)
        {
            byte[] header = new byte[NewFileConstants.SizeOfBlockHeader];
            int entryStart = NewFileConstants.PartitionInformationStartIndex;

            WriteBytes(header, NewFileConstants.ConstIdStartIndex, BitConverter.GetBytes(NewFileConstants.ConstId));
            WriteBytes(header, NewFileConstants.FileFormatStartIndex, BitConverter.GetBytes(fileFormatId));
            WriteBytes(header, NewFileConstants.BlockSizeStartIndex, BitConverter.GetBytes((uint)(NewFileConstants.SizeOfBlockHeader + eventDataSize)));
            WriteBytes(header, NewFileConstants.TimeStampStartIndex, BitConverter.GetBytes(timeStampMsFromMidnight));
            WriteBytes(header, entryStart + NewFileConstants.DataStruct.DataTypeIndex * 4, BitConverter.GetBytes((uint)NewFileConstants.DataType.EventData));
            WriteBytes(header, entryStart + NewFileConstants.DataStruct.PartitionStart * 4, BitConverter.GetBytes((uint)NewFileConstants.SizeOfBlockHeader));
            WriteBytes(header, entryStart + NewFileConstants.DataStruct.PartitionSize * 4, BitConverter.GetBytes((uint)eventDataSize));

            return header;
        }

        private static void WriteBytes(byte[] destination, int offset, byte[] source)
        {
            Array.Copy(source, 0, destination, offset, source.Length);
        }

        /// <summary>
        /// Writes the header and then the event bytes, replacing any existing file.
        /// </summary>
        private ErrorStatus WriteMergedFile(byte[] header, List<byte> eventBytes)
        {
            try
            {
                using (FileStream outStream = new FileStream(writeToFile, FileMode.Create, FileAccess.Write))
                {
                    outStream.Write(header, 0, header.Length);
                    byte[] events = eventBytes.ToArray();
                    outStream.Write(events, 0, events.Length);
                }
            }
            catch (UnauthorizedAccessException)
            {
                // A read-only file or a folder without write rights: the status names exactly that.
                return ErrorStatus.UnauthorizedFileAccess;
            }
            catch (Exception ex) when (ex is IOException || ex is ArgumentException || ex is NotSupportedException)
            {
                // A missing folder, a file held by another process, a full disk or a malformed
                // path. FailedToWriteToCSV is the only status meaning "the output could not be
                // written" (CSVWriter uses it for the same IO failures); the others all name an
                // input or a request problem, and InputFileNotFound would blame the wrong file.
                return ErrorStatus.FailedToWriteToCSV;
            }

            return ErrorStatus.Ok;
        }
    }
}

/*
 * Event arguments that carry a single file number, fixed at construction because the field is
 * readonly.
 */
using System;
namespace Event_File_Reader_9_2
{
    public class FileLoadedEventArgs : EventArgs
    {
        public readonly int number;

        public FileLoadedEventArgs(int fileNumber) : base()
        {
            number = fileNumber;
        }
    

    }
}

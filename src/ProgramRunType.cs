namespace Event_File_Reader_9_2
{
    /// <summary>
    /// Who is running the program: the command-line export, a calling program through the
    /// library classes, or the main window. Message boxes are shown only for the window.
    /// </summary>
    enum ProgramRunType
    {
        CommandLine = 0,
        Dll = 1,
        WindowsForm = 2
    }
}

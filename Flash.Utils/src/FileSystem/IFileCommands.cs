namespace Flash.Utils.FileSystem
{
    /// <summary>
    ///     Plain file operations, behind an interface so callers can be tested without the disk.
    /// </summary>
    public interface IFileCommands
    {
        void Delete(string path);

        bool Exists(string path);

        void Move(string sourceFileName, string destFileName);

        string ReadAllText(string path);

        void WriteAllText(string path, string contents);
    }
}

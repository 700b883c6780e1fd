namespace Flash.Utils.FileSystem
{
    public interface IFileCommands
    {
        void Delete(string path);

        bool Exists(string path);

        void Move(string sourceFileName, string destFileName);

        string ReadAllText(string path);

        void WriteAllText(string path, string contents);
    }
}

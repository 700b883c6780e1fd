/*
 * Puts the static System.IO.File calls for delete, exists, move and whole-file text read and write
 * behind IFileCommands, so callers depend on the interface; each method passes its arguments
 * through unchanged and returns or throws what File does.
 */
using System.IO;

namespace Flash.Utils.FileSystem
{
    public class FileCommands : IFileCommands
    {
        public void Delete(string path)
        {
            File.Delete(path);
        }

        public bool Exists(string path)
        {
            return File.Exists(path);
        }

        public void Move(string sourceFileName, string destFileName)
        {
            File.Move(sourceFileName, destFileName);
        }

        public string ReadAllText(string path)
        {
            return File.ReadAllText(path);
        }

        public void WriteAllText(string path, string contents)
        {
            File.WriteAllText(path, contents);
        }
    }
}

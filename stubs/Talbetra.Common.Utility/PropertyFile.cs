// Stands in for the Talbetra.Common.Utility library, which NuGet does not serve.
using System.IO;
using System.Linq;

namespace Talbetra.Common.Utility
{
    /// <summary>
    ///     Properties kept in a text file, one "name=value" a line ('#' starts a comment).
    /// </summary>
    public class PropertyFile : AbstractPropertySource
    {
        public PropertyFile(string path)
        {
            Path = path;
            if (File.Exists(path))
            {
                foreach (var line in File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
                {
                    var separator = line.IndexOf('=');
                    if (separator > 0)
                    {
                        Values[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                    }
                }
            }
        }

        public string Path { get; }

        protected override void Save()
        {
            File.WriteAllLines(Path, Values.Select(v => v.Key + "=" + v.Value));
        }
    }
}

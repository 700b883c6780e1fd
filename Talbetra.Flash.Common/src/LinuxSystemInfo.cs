/*
 * Builds a one-line system description on Mono from /etc/os-release, /proc/cpuinfo and
 * /proc/meminfo. The constructor refuses to run unless the Mono runtime type is present. The first
 * ToString call parses all three files through the nested readers and caches the formatted text,
 * so later calls do not read them again. The CPU and memory readers use InfoMatch pairs: each
 * regex is tried against every line, and on a match its setter receives the first capture group.
 */
namespace Talbetra.Flash.Common
{
    using System;
    using System.IO;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;

    public class LinuxSystemInfo
    {
        /// <summary>
        /// Null until the first ToString call, then it holds the cached description.
        /// </summary>
        private string _systemInfo;
        private readonly LinuxOSInfo _osInfo;
        private readonly LinuxCpuInfo _cpuInfo;
        private readonly LinuxMemoryInfo _memInfo;

        public LinuxSystemInfo()
        {
            // Type.GetType("Mono.Runtime") is non-null only under Mono, so this checks the runtime
            // rather than the operating system.
            if (Type.GetType("Mono.Runtime") == null)
                throw new InvalidOperationException("This class can only be used in a Linux environment");

            _osInfo = new LinuxOSInfo();
            _cpuInfo = new LinuxCpuInfo();
            _memInfo = new LinuxMemoryInfo();
        }

        private string GetSystemInfo()
        {
            _osInfo.GetValues();
            _cpuInfo.GetValues();
            _memInfo.GetValues();

            // /proc/meminfo reports kB, so integer division by 1024 gives whole MB; 16384000 kB
            // becomes 16000.
            return string.Format("System Information: {0}, {1}, CPU={2}, MEMORY={3}MB",
                Environment.MachineName,
                _osInfo.PrettyName,
                _cpuInfo.ModelName,
                _memInfo.MemTotal / 1024);
        }

        public override string ToString()
        {
            if (_systemInfo == null)
                _systemInfo = GetSystemInfo();

            return _systemInfo;
        }

        private class LinuxOSInfo
        {
            public string Name { get; private set; }
            public string Version { get; private set; }
            public string ID { get; private set; }
            public string IDLike { get; private set; }
            public string PrettyName { get; private set; }
            public string VersionID { get; private set; }

            public void GetValues()
            {
                // ReadAllLines throws if the file is absent, and that exception leaves GetValues
                // and so ToString.
                string[] lines = File.ReadAllLines("/etc/os-release");
                this.Name = ParseOSInfoLine("NAME", lines);
                this.Version = ParseOSInfoLine("VERSION", lines);
                this.ID = ParseOSInfoLine("ID", lines);
                this.IDLike = ParseOSInfoLine("ID_LIKE", lines);
                this.PrettyName = ParseOSInfoLine("PRETTY_NAME", lines);
                this.VersionID = ParseOSInfoLine("VERSION_ID", lines);
            }

            private string ParseOSInfoLine(string key, string[] lines)
            {
                // The match includes '=' after the key, so "ID" does not pick up "ID_LIKE=" or
                // "VERSION_ID=". A missing key yields an empty string.
                string line = lines.FirstOrDefault(l => l.StartsWith(key + "="));
                if (string.IsNullOrEmpty(line))
                    return string.Empty;

                // The line is split on every '=' and only the second part is kept, so a value
                // containing '=' is cut at that point. Surrounding double quotes are trimmed:
                // NAME="Foo Linux" gives Foo Linux.
                var values = line.Split('=');
                string value = values[1].Trim('"');
                return value;
            }
        }

        private class LinuxCpuInfo
        {
            public string VendorId { get; private set; }
            public int CpuFamily { get; private set; }
            public int Model { get; private set; }
            public string ModelName { get; private set; }
            public int Stepping { get; private set; }
            public double MHz { get; private set; }
            public string CacheSize { get; private set; }

            public void GetValues()
            {
                // /proc/cpuinfo repeats its block for each logical processor. Later lines
                // overwrite earlier values, so the result describes the last processor listed.
                string[] lines = File.ReadAllLines("/proc/cpuinfo");

                // The patterns are anchored at line start and allow only whitespace before the
                // colon, so "^model" does not match a "model name" line. Convert.ToInt32 throws
                // FormatException on non-numeric text. MHz is parsed with the invariant culture so
                // '.' is read as the decimal point under any locale.
                var infoMatches = new[]
                {
                    new InfoMatch(@"^vendor_id\s+:\s+(.+)", value => VendorId = Convert.ToString(value)),
                    new InfoMatch(@"^cpu family\s+:\s+(.+)", value => CpuFamily = Convert.ToInt32(value)),
                    new InfoMatch(@"^model\s+:\s+(.+)", value => Model = Convert.ToInt32(value)),
                    new InfoMatch(@"^model name\s+:\s+(.+)", value => ModelName = Convert.ToString(value)),
                    new InfoMatch(@"^stepping\s+:\s+(.+)", value => Stepping = Convert.ToInt32(value)),
                    new InfoMatch(@"^cpu MHz\s+:\s+(.+)", value => MHz = Convert.ToDouble(value, CultureInfo.InvariantCulture)),
                    new InfoMatch(@"^cache size\s+:\s+(.+)", value => CacheSize = Convert.ToString(value)),
                };

                foreach (var line in lines)
                {
                    foreach (var i in infoMatches)
                    {
                        Match match = i.Regex.Match(line);
                        // Groups[0].Success is true exactly when the whole pattern matched.
                        if (match.Groups[0].Success)
                        {
                            var value = match.Groups[1].Value;
                            i.UpdateValue(value);
                        }
                    }
                }
            }
        }

        private class LinuxMemoryInfo
        {
            public long MemTotal { get; private set; }
            public long MemFree { get; private set; }
            public long Buffers { get; private set; }
            public long Cached { get; private set; }

            public void GetValues()
            {
                string[] lines = File.ReadAllLines("/proc/meminfo");

                // The start anchor keeps "Cached:" from matching "SwapCached:". Capturing only
                // digits drops the trailing "kB".
                var infoMatches = new[]
                {
                    new InfoMatch(@"^Buffers:\s+(\d+)", value => Buffers = Convert.ToInt64(value)),
                    new InfoMatch(@"^Cached:\s+(\d+)", value => Cached = Convert.ToInt64(value)),
                    new InfoMatch(@"^MemFree:\s+(\d+)", value => MemFree = Convert.ToInt64(value)),
                    new InfoMatch(@"^MemTotal:\s+(\d+)", value => MemTotal = Convert.ToInt64(value)),
                };

                foreach (var line in lines)
                {
                    foreach (var i in infoMatches)
                    {
                        Match match = i.Regex.Match(line);
                        // Group 1 can only succeed when the whole pattern matched, so this is the
                        // same test as the CPU reader's.
                        if (match.Groups[1].Success)
                        {
                            var value = match.Groups[1].Value;
                            i.UpdateValue(value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pairs a compiled regex with a setter closure. The closures capture the reader instance,
        /// so UpdateValue writes that reader's properties. New regexes are compiled on every
        /// GetValues call.
        /// </summary>
        private class InfoMatch
        {
            public Regex Regex { get; private set; }
            public Action<string> UpdateValue { get; private set; }

            public InfoMatch(string pattern, Action<string> update)
            {
                this.Regex = new Regex(pattern, RegexOptions.Compiled);
                this.UpdateValue = update;
            }
        }
    }
}

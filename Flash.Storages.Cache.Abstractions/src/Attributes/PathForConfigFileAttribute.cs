using System;

namespace Flash.Storages.Cache.Abstractions.Attributes
{
    /// <summary>
    ///     Path of a key's file, relative to the program folder, without extension and overlay suffixes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class PathForConfigFileAttribute : Attribute
    {
        public PathForConfigFileAttribute(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}

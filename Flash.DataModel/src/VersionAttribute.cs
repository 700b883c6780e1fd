/*
 * Defines an attribute that can be placed on any code element and carries a single version string.
 */
using System;

namespace Flash.DataModel
{
    [AttributeUsage(AttributeTargets.All)]
    public class VersionAttribute : Attribute
    {
        public VersionAttribute(string current)
        {
            Current = current;
        }

        /// <summary>
        /// Returns the constructor's string unchanged; null is not rejected.
        /// </summary>
        public string Current { get; }
    }
}

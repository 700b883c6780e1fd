namespace Flash.Common.Coordinate
{
    /// <summary>
    ///     An interface for a resource, which is able to read itself from the string and write itself into the string.
    /// </summary>
    public interface IStringConvertible
    {
        /// <summary>
        ///     Read element from string.
        /// </summary>
        /// <param name="value">The represent the element.</param>
        void ConvertFromString(string value);

        /// <summary>
        ///     Write element to the string.
        /// </summary>
        /// <returns>Return the string represent the element.</returns>
        string ConvertToString();
    }
}

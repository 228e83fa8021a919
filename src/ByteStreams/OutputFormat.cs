namespace Vector.Conversions.ByteStreams
{
    /// <summary>
    /// To select a output format for the display of <code>ByteStream</code> content<br>.
    /// The display of a <code>ByteStream</code> content is default in hexadecimal, 
    /// represented as <i>8 bit unsigned integers</i>.<br>
    /// The literal prefix/base is <code>0x</code> and the byte separator is default <code>',</code>(comma).
    /// </summary>
    public enum OutputFormat: int
    {
        /// <summary>
        /// Displays the content as hex 8 bit unsigned integers separated by a space in upper case.
        /// </summary>
        LongX = 0,

        /// <summary>
        /// Displays the content as hex 8 bit unsigned integers concatenated together in upper case.
        /// </summary>
        ShortX = 1,

        /// <summary>
        /// Displays the content as hex 8 bit unsigned integers separated by a space in lower case.
        /// </summary>
        LongNoX = 2,

        /// <summary>
        /// Displays the content as hex 8 bit unsigned integers concatenated together in lower case.
        /// </summary>
        ShortNoX = 3,

        /// <summary>
        /// Displays the content as 8 bit unsigned integers in decimal format with leading zeroes
        /// and separated by a space
        /// </summary>
        Dec = 4,

        /// <summary>
        /// Displays the content as 8 bit unsigned integers in binary format with zeroes
        /// and separated by a space
        /// </summary>
        Bin = 5,

        /// <summary>
        /// Displays the content as 8 bit unsigned integers in octale format with zeroes
        /// and separated by a space
        /// </summary>
        Oct = 6

    }
}

namespace N5SKIODemo.Types.Pages
{
    /// <summary>
    /// One 8-byte ANT data page; byte 0 is the page number.
    /// </summary>
    public abstract class DataPage
    {
        /// <summary>
        /// Reads the page from ANT message contents, whose byte 0 is the channel number, so page
        /// byte n is messageContents[n + 1].
        /// </summary>
        public abstract void Decode(byte[] messageContents);
    }
}

namespace ELTENOR.WPFLibrary
{
    /// <summary>
    /// Texts that replace the standard button captions of a message box; a null text keeps the
    /// standard caption.
    /// </summary>
    public class MessageBoxButtonText
    {
        public string OK { get; set; }
        public string Cancel { get; set; }
        public string Abort { get; set; }
        public string Yes { get; set; }
        public string No { get; set; }
    }
}

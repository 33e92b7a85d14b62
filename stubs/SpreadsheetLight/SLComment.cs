// Stand-in for SpreadsheetLight's SLComment (SpreadsheetLight is not served): a small replacement
// written from this project's callers (023 BulkExcelExporter): a cell note with its author and text.
namespace SpreadsheetLight
{
    public class SLComment
    {
        internal SLComment()
        {
        }

        public string Author { get; set; }

        /// <summary>Whether the note is always shown, rather than only when the mouse is over its cell.</summary>
        public bool Visible { get; set; }

        internal string Text { get; private set; } = "";

        public void SetText(string text)
        {
            Text = text ?? "";
        }
    }
}

/*
 * Appends a note to a jump's Notes, with a CRLF between it and any existing text; null or empty
 * notes start from "".
 */
using System.Data.Linq;
using ELTENOR.Library;
using ELTENOR.ImportExport;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Data
{
    public partial class Database 
    {
        private static void _appendJumpNote(Model.Jump jump, string note)
        {
            if (string.IsNullOrEmpty(jump.Notes))
                jump.Notes = "";
            else
                jump.Notes+="\r\n";
            jump.Notes += note;
        }
    }
}

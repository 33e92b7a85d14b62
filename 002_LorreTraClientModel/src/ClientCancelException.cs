using System.Runtime.CompilerServices;
using ELTENOR.Library;

namespace LorreTra.ClientModel
{
    public class ClientCancelException : ClientException
    {
        // used to control how stack trace gets reported when uploading or not
        public string Reason { get; }
        public string Op { get; }
        /// <summary>
        /// A cancel with no reason carries its stack trace; one with a reason does not.
        /// </summary>
        public override bool IsStackTrace => Reason.IsEmptyOrWhiteSpace();

        /// <summary>
        /// Message reads "Cancelled Op - reason"; op defaults to the calling member, and "Unknown"
        /// is used if null is passed.
        /// </summary>
        public ClientCancelException(string reason, [CallerMemberName] string op = null) : base($"Cancelled {op ?? "Unknown"}{(reason.IsEmptyOrWhiteSpace() ? "" : $" - {reason}")}")
        {
             Reason = reason;
            Op = op;
        }
    }
}

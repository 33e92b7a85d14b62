/*
 * Builds readable text for DFU error codes and carries it in an exception. The code shifted right
 * by 8 gives a category, whose label comes from a private map. That category then picks one of
 * three other lookup tables, indexed by the full code, to supply the detail text appended after "
 * = ". The exception keeps the original code and can append a caller's note.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;

namespace Nordic.nRF.DFU
{
    public class ErrorTypes
    {
        private ErrorTypes()
        {
        }

        private static Dictionary<ErrorCode, string> ErrorCodeMap = new Dictionary<ErrorCode, string>()
        {
            {ErrorCode.ERROR_MESSAGE, "Error message"},
            {ErrorCode.ERROR_MESSAGE_RSP, "Error message for known response code from DFU target"},
            {ErrorCode.ERROR_MESSAGE_EXT, "Error message for known extended error code from DFU target"}
        };

        /// <summary>
        /// Returns null instead of throwing for a code with no label, so callers must check the
        /// result.
        /// </summary>
        public string this[ErrorCode code]
        {
            get
            {
                if (ErrorCodeMap.ContainsKey(code))
                {
                    return ErrorCodeMap[code];
                }
                else return null;
            }
        }

        /// <summary>
        /// The constructor is private, so this shared instance is the only way to read the map.
        /// </summary>
        public static ErrorTypes Messages { get; } = new ErrorTypes();
    }

    public class DfuException : Exception
    {
        /// <summary>
        /// GetErrorMessage runs before the base constructor, so an unknown category throws a plain
        /// Exception instead. A non-blank message is appended after one space.
        /// </summary>
        public DfuException(ErrorCode code, string message = null) : 
            base(GetErrorMessage(code) + (string.IsNullOrWhiteSpace(message) ? string.Empty : $" {message}" ))
        {
            Code = code;
        }

        public ErrorCode Code { get; private set; }

        public static string GetErrorMessage(ErrorCode code)
        {
            string message = string.Empty;
            // For example, code 0x0205 gives category 0x02, which must be a key of ErrorCodeMap.
            ErrorCode type = (ErrorCode)((int)code >> 8);
            Debug.WriteLine($"Error type is {type}.");
            message = ErrorTypes.Messages[type];
            if (message == null)
            {
                throw new Exception("Error type is unknown.");
            }

            message += " = ";

            // Only the three mapped categories get past the null check, and each one has a
            // matching case here.
            switch(type)
            {
                case ErrorCode.ERROR_MESSAGE:
                    Debug.WriteLine("This is an error message.");
                    message += ErrorMessages.Messages[code];
                    break;
                case ErrorCode.ERROR_MESSAGE_RSP:
                    Debug.WriteLine("This is a response error message.");
                    message += ResponseErrorMessages.Messages[code];
                    break;
                case ErrorCode.ERROR_MESSAGE_EXT:
                    Debug.WriteLine("This is an extended error message.");
                    message += ExtendedErrorMessages.Messages[code];
                    break;
                default:
                    Debug.WriteLine("This is an unknown error message.");
                    break;
            }

            return message;
        }
    }
}

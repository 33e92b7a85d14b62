/*
 * A response exception whose IsDropped is always true, whatever the status code; message, status,
 * attempt and caller are built as in its base.
 */
using System;
using System.Net.Http;
using System.Runtime.CompilerServices;

namespace LorreTra.ApiServices.Exceptions
{
    public class ApiResponseDroppedException : ApiResponseException
    {
        public ApiResponseDroppedException(string serverMessage, HttpResponseMessage response, int attempt, Exception innerException, [CallerMemberName] string caller = null) :
            base(serverMessage, response, attempt, innerException, caller)
        { }

        public override bool IsDropped => true;
    }
}

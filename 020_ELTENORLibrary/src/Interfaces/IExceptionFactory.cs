/*
 * Contract for objects that build an Exception on request.
 */
using System;

namespace ELTENOR.Library.Interfaces
{
    public interface IExceptionFactory
    {
        Exception CreateException();
    }
}

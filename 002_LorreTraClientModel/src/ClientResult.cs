using System;
using JetBrains.Annotations;
using ELTENOR.Library;

namespace LorreTra.ClientModel
{
   /// <summary>
   /// Base client action result
   /// </summary>
   public class ClientResult
   {
      /// <summary>
      /// Static OK instance
      /// </summary>
      public static ClientResult Ok { get; } = new ClientResult();

      /// <summary>
      /// Result identifier
      /// </summary>
      public ClientResultType Result { get; protected set; } = ClientResultType.Ok;

      /// <summary>
      /// TRUE if OK result
      /// </summary>
      public bool IsOk => Result == ClientResultType.Ok;

      /// <summary>
      /// TRUE if WARNING result
      /// </summary>
      public bool IsWarning => Result == ClientResultType.Warning;

      /// <summary>
      /// TRUE if error result
      /// </summary>
      public bool IsError => Result == ClientResultType.Error;

      /// <summary>
      /// Result message
      /// </summary>
      public string Message { get; protected set; }

      /// <summary>
      /// TRUE if message is set
      /// </summary>
      public bool IsMessage => Message != null;

      /// <summary>
      /// Result exception
      /// </summary>
      public Exception Exception { get; protected set; }

      /// <summary>
      /// TRUE if exception is set
      /// </summary>
      public bool IsException => Exception != null;

      /// <summary>
      /// True if cancelled
      /// </summary>
      public bool IsCancelled => IsException && Exception.IsCancel();

      /// <summary>
      /// True if dropped
      /// </summary>
      public bool IsDropped => IsException && Exception.ContainsIsDroppedOrSystemDropped();

      /// <summary>
      /// True if timeout
      /// </summary>
      public bool IsTimeout => IsException && Exception.ContainsIsTimeout();

      /// <summary>
      /// True if sync with client
      /// </summary>
      public bool IsSync => IsException && Exception.ContainsIsSync();


      /// <summary>
      /// Error, as exception
      /// </summary>
      public Exception Error
      {
         get
         {
            if ( IsException )
            {
               return Exception;
            }

            if ( IsOk )
            {
               return null;
            }

            // No exception and not Ok, so an exception is made from the message, or a generic text
            // chosen by warning or error.
            return new ClientException( IsMessage ? Message : IsWarning ? "Unknown warning" : "Unknown error" );
         }
      }


      /// <summary>
      /// Default OK result instance
      /// </summary>
      public ClientResult()
      {
         Result = ClientResultType.Ok;
         Message = null;
         Exception = null;
      }

      public ClientResult( ClientResultType result )
      {
         Result = result;
         Message = null;
         Exception = null;
      }

      public ClientResult( ClientResultType result,
                           string           message )
      {
         Result = result;
         // Blank or whitespace messages are stored as null so IsMessage stays false for them.
         Message = string.IsNullOrWhiteSpace( message ) ? null : message;
         Exception = null;
      }

      public ClientResult( string message )
      {
         Result = ClientResultType.Error;
         Message = string.IsNullOrWhiteSpace( message ) ? null : message;
         Exception = null;
      }

      /// <summary>
      /// The exception must not be null: its Message is read here and would throw.
      /// </summary>
      public ClientResult( Exception exception )
      {
         Result = ClientResultType.Error;
         Message = string.IsNullOrWhiteSpace( exception.Message ) ? null : exception.Message;
         Exception = exception;
      }


      /// <summary>
      /// Derived result -> typed result without value
      /// </summary>
      public ClientResult<R> Derived<R>()
         where R : class
      {
         // With no value to carry, the class constraint lets the default be null.
         return Derived<R>( default( R ) );
      }

      /// <summary>
      /// Derived result -> typed result with given value
      /// </summary>
      public ClientResult<R> Derived<R>( R value )
      {
         // The exception path keeps the original exception; its result type is always Error.
         if ( IsException )
         {
            return new ClientResult<R>( Exception, value );
         }

         return new ClientResult<R>( Result, Message, value );
      }

      /// <summary>
      /// Derived result -> without value
      /// </summary>
      public ClientResult Derived()
      {
         if ( IsException )
         {
            return new ClientResult( Exception );
         }

         return new ClientResult( Result, Message );
      }

      /// <summary>
      /// Throw if error
      /// </summary>
      public void ThrowIfError()
      {
         if ( !IsError )
         {
            return;
         }

         if ( IsException )
         {
            // Dropped failures keep their own exception type so callers can tell them apart from
            // ordinary errors.
            if ( Exception.ContainsIsDropped() )
            {
               throw new ClientDroppedException( Exception.Message, Exception );
            }

            throw new ClientException( Exception.Message, Exception );
         }
         
         if ( IsMessage )
         {
            throw new ClientException( Message );
         }

         // Reached for an Error result built without message or exception.
         throw new ClientException( "Result is not Ok" );
      }

      /// <summary>
      /// Throw if dropped
      /// </summary>
      public void ThrowIfDropped( bool includeInnerException = false )
      {
         if ( !IsDropped )
         {
            return;
         }

         // The inner exception is attached only on request; the message is always copied.
         if ( includeInnerException )
         {
            throw new ClientDroppedException( Exception.Message, Exception );
         }

         throw new ClientDroppedException( Exception.Message );
      }

      /// <summary>
      /// Message, if defined, otherwise textual result
      /// </summary>
      public string MessageOrResult => IsMessage ? Message : Result.ToValueString();

      public override string ToString()
      {
         var result = Result.ToValueString();

         // Error results show only the message; Ok and Warning prefix it with the result text, as
         // in "Warning - low battery".
         return IsMessage ? IsError ? Message : $"{result} - {Message}" : result;
      }
   }


   /// <summary>
   /// Typed action result
   /// </summary>
   /// <typeparam name="T"></typeparam>
   public class ClientResult<T> : ClientResult
   {
      /// <summary>
      /// Result received
      /// </summary>
      public T Value { get; protected set; }

      /// <summary>
      /// TRUE if result value is set
      /// </summary>
      public bool HasValue => Value != null;


      /// <summary>
      /// Value stays default, which is null for reference types, so HasValue is false.
      /// </summary>
      public ClientResult() : base( ClientResultType.Ok )
      {
         Value = default( T );
      }

      public ClientResult( T              value,
                           ClientResultType result = ClientResultType.Ok ) : base( result )
      {
         Value = value;
      }

      /// <summary>
      /// A message-only result is always an Error, matching the base constructor.
      /// </summary>
      public ClientResult( string message ) : base( message )
      {
         Value = default( T );
      }

      public ClientResult( string message,
                           T      value ) : base( message )
      {
         Value = value;
      }

      public ClientResult( ClientResultType result,
                           string message ) : base( result, message )
      {
         Value = default( T );
      }

      public ClientResult( ClientResultType result,
                           string message,
                           T      value ) : base( result, message )
      {
         Value = value;
      }

      public ClientResult( Exception exception ) : base( exception )
      {
         Value = default( T );
      }

      public ClientResult( Exception exception,
                           T         value ) : base( exception )
      {
         Value = value;
      }

      /// <summary>
      /// Derived result -> typed result by casting (as)
      /// </summary>
      public new ClientResult<R> Derived<R>()
         where R : class
      {
         // A failed "as" cast gives null, which the overload below turns into an error if a value
         // was set.
         return Derived<R>( Value as R );
      }

      /// <summary>
      /// Derived result -> typed result with given value
      /// 
      /// [Fails if a value is set but the given value is null]
      /// </summary>
      public new ClientResult<R> Derived<R>( R value )
      {
         if ( IsException )
         {
            return new ClientResult<R>( Exception, value );
         }

         // A value that existed but converted to null is reported as a failure, not a silent empty
         // Ok.
         if ( HasValue && value == null )
         {
            return new ClientResult<R>( new ClientException( "Value translation failed" ) );
         }

         return new ClientResult<R>( Result, Message, value );
      }

      /// <summary>
      /// Derived result -> typed result with converted value
      /// </summary>
      public ClientResult<R> Derived<R>( Func<T, R> convert )
      {
         if ( convert == null )
         {
            return new ClientResult<R>( new ClientException( "Null value converter" ) );
         }

         // An error result is delivered as it is: its missing value is not converted.
         if ( IsError )
         {
            return base.Derived<R>( default( R ) );
         }

         return Derived( convert( Value ) );
      }

      /// <summary>
      /// Throw if error or no value
      /// </summary>
      public void ThrowIfErrorOrNoValue()
      {
         // Errors throw first, so the value check applies only to Ok or Warning results.
         ThrowIfError();

         if ( !HasValue )
         {
            throw new ClientException( "Invalid result value" );
         }
      }

      public override string ToString()
      {
         return Value == null ? base.ToString() : $"{base.ToString()} - {Value}";
      }
   }
}

/*
 * Checks ClientResult and ClientResult<T>: how Derived carries the result type, message and
 * exception to a new value, how the ThrowIf methods choose which exception to throw, and how the
 * exception extension methods classify an exception by itself or by one nested inside it. Each
 * test builds its own results and exceptions, so the tests share no state.
 */
using System;
using ELTENOR.Model;
using LorreTra.ClientModel;
using Xunit;

namespace LorreTra.ClientModel.Tests
{
    public class ClientResultTests
    {
        [Fact]
        public void Derived_KeepsResultMessageAndException()
        {
            // Derived with a selector keeps the Warning type and message and maps the value 5 to
            // 10.
            var warning = new ClientResult<int>(ClientResultType.Warning, "low", 5).Derived(v => v * 2);
            Assert.True(warning.IsWarning);
            Assert.Equal("low", warning.Message);
            Assert.Equal(10, warning.Value);
            // ToString joins the result type and the message with " - ".
            Assert.Equal("Warning - low", new ClientResult(ClientResultType.Warning, "low").ToString());

            var boom = new InvalidOperationException("boom");
            // Derived given a value on an error result keeps the error and the same exception
            // object, and still carries the given value.
            var failed = new ClientResult(boom).Derived<string>("x");
            Assert.True(failed.IsError);
            Assert.Same(boom, failed.Exception);
            Assert.Equal("x", failed.Value);

            // A value that does not convert is an error, not an empty Ok.
            var lost = new ClientResult<object>((object)"text").Derived<Uri>();
            Assert.True(lost.IsError);
            // The error carries a fixed message rather than the source value.
            Assert.Equal("Value translation failed", lost.Message);

            // A warning without a message still has an Error, with default text; Ok has none.
            Assert.Equal("Unknown warning", new ClientResult(ClientResultType.Warning).Error.Message);
            Assert.Null(ClientResult.Ok.Error);
            // An Ok result holding null still throws when a value is required.
            Assert.Throws<ClientException>(() => new ClientResult<string>((string)null, ClientResultType.Ok).ThrowIfErrorOrNoValue());
        }

        [Fact]
        public void ThrowIfError_KeepsDroppedFailuresApart()
        {
            // The dropped marker sits in the inner exception, yet IsDropped finds it.
            var dropped = new ClientResult(new Exception("outer", new ClientDroppedException("gone")));
            Assert.True(dropped.IsDropped);
            var ex = Assert.Throws<ClientDroppedException>(() => dropped.ThrowIfError());
            // ThrowIfError throws a new ClientDroppedException with the outer message and the
            // whole original exception as its inner exception.
            Assert.Equal("outer", ex.Message);
            Assert.Same(dropped.Exception, ex.InnerException);

            // Without the inner exception the new exception still reads as dropped.
            var bare = Assert.Throws<ClientDroppedException>(() => dropped.ThrowIfDropped());
            Assert.Null(bare.InnerException);
            Assert.True(bare.ContainsIsDropped());

            // System failures count as dropped but are thrown as plain client errors.
            var memory = new ClientResult(new OutOfMemoryException("mem"));
            Assert.True(memory.IsDropped);
            // Assert.Throws requires the exact type, so this dropped system failure is thrown as
            // ClientException, not ClientDroppedException.
            Assert.IsType<ClientException>(Assert.Throws<ClientException>(() => memory.ThrowIfError()));

            var plain = new ClientResult(new InvalidOperationException("bad"));
            // ThrowIfDropped returns quietly for a failure that is not dropped, while ThrowIfError
            // still throws.
            plain.ThrowIfDropped();
            Assert.IsType<ClientException>(Assert.Throws<ClientException>(() => plain.ThrowIfError()));
            // An Error result with no exception throws with a default message; a warning passes
            // ThrowIfError.
            Assert.Equal("Result is not Ok", Assert.Throws<ClientException>(() => new ClientResult(ClientResultType.Error).ThrowIfError()).Message);
            new ClientResult(ClientResultType.Warning, "w").ThrowIfError();
        }

        [Fact]
        public void ExceptionClassification_SearchesInnerExceptions()
        {
            var owner = EntityId.FromValue(EntityType.Athlete, Guid.NewGuid());
            // The depends exception sits two levels down, inside an AggregateException.
            var wrapped = new Exception("a", new AggregateException(new ClientDependsException("needs owner", owner)));
            Assert.True(wrapped.ContainsIsDepends());
            // IsDepends looks only at the outer exception, ContainsIsDepends searches the nested
            // ones, and FindDependsOwnerId returns the owner id found there, or null.
            Assert.False(wrapped.IsDepends());
            Assert.Equal(owner, wrapped.FindDependsOwnerId());
            Assert.Null(new Exception("none").FindDependsOwnerId());

            var cancelled = new Exception("c", new OperationCanceledException());
            Assert.False(cancelled.IsCancel());
            Assert.True(cancelled.ContainsIsCancel());
            // A nested OperationCanceledException is not enough for IsCancelled; a top-level
            // ClientCancelException is.
            Assert.False(new ClientResult(cancelled).IsCancelled);
            Assert.True(new ClientResult(new ClientCancelException("stop", "Sync")).IsCancelled);
            // The message reads "Cancelled", the kind, " - ", then the reason.
            Assert.Equal("Cancelled Sync - stop", new ClientCancelException("stop", "Sync").Message);

            Assert.True(new Exception("s", new ClientSyncException("sync")).ContainsIsSync());
            // ContainsIsStackTrace holds for a plain exception, not for a client exception or a
            // cancel with a reason, but again for a cancel without one.
            Assert.True(new Exception("x").ContainsIsStackTrace());
            Assert.False(new ClientException("x").ContainsIsStackTrace());
            Assert.False(new ClientCancelException("reason").ContainsIsStackTrace());
            Assert.True(new ClientCancelException(null).ContainsIsStackTrace());
        }
    }
}

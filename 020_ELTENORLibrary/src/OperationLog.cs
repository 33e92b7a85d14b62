/*
 * Static front end to one OperationLogger. Init creates the logger and opens an "App" operation,
 * whose id Exit later finishes; before Init and after Exit every call does nothing and Add returns
 * 0. Start returns an ActiveId that the caller passes back to Finish, Success, Warning, Error or
 * Cancel. Those end calls send Level None, so the logger restores the level of the start.
 * StartFinish wraps a Start and its end in a disposable object.
 */
using ELTENOR.Library.Utils;
using Serilog;
using System;
using System.Diagnostics;
using System.Linq;

namespace ELTENOR.Library
{
    public static class OperationLog
    {
        public static void Init()
        {
            Logger = new OperationLogger();
            AppActiveId = Start("App", OperationLevel.Debug);
        }

        public static void Poll()
        {
            Logger?.Poll();
        }

        public static void Exit()
        {
            // Polls before finishing, so any pending hourly notices for App are written first.
            Poll();
            Finish("App", AppActiveId);
            AppActiveId = 0;
            Logger = null;
        }

        private static OperationLogger Logger { get; set; }
        private static long AppActiveId { get; set; }

        public static long Add(OperationItem item)
        {
            // A result of 0 means nothing was recorded, either because there is no logger or
            // because the item was invalid.
            return Logger?.Add(item) ?? 0;
        }

        public static long Add(OperationPhase phase, string name, long activeId, OperationLevel level = OperationLevel.Debug, object value = null)
        {
            return Logger?.Add(new OperationItem()
            {
                Phase = phase,
                Name = name,
                ActiveId = activeId,
                Level = level,
                Value = value
            }) ?? 0;
        }

        public static void Single(string name, OperationLevel level = OperationLevel.Debug)
        {
            // ActiveId 0 together with a non-None level keeps a Single item valid without tracking
            // it.
            Add(OperationPhase.Single, name, 0, level);
        }

        public static void SingleValue(string name, object value, OperationLevel level = OperationLevel.Debug)
        {
            Add(OperationPhase.Single, name, 0, level, value);
        }

        public static long Start(string name, OperationLevel level = OperationLevel.Debug)
        {
            return Add(OperationPhase.Start, name, 0, level);
        }

        public static void Finish(string name, long activeId)
        {
            // Level None is valid only with a nonzero activeId, so with activeId 0 this records
            // nothing.
            Add(OperationPhase.Finish, name, activeId, OperationLevel.None);
        }

        public static void Success(string name, long activeId)
        {
            Add(OperationPhase.Success, name, activeId, OperationLevel.None);
        }

        public static void Warning(string name, long activeId)
        {
            Add(OperationPhase.Warning, name, activeId, OperationLevel.None);
        }

        public static void Error(string name, long activeId)
        {
            Add(OperationPhase.Error, name, activeId, OperationLevel.None);
        }

        public static void Cancel(string name, long activeId)
        {
            Add(OperationPhase.Cancel, name, activeId, OperationLevel.None);
        }

        /// <summary>
        /// Disposing the returned object logs the matching end entry, which is Finish unless
        /// ResultPhase was changed.
        /// </summary>
        public static OperationLogStartFinish StartFinish(string name, OperationLevel level = OperationLevel.Debug, object value = null)
        {
            return new OperationLogStartFinish(new OperationItem()
            {
                Phase = OperationPhase.Start,
                Name = name,
                Level = level,
                Value = value
            });
        }
    }
}

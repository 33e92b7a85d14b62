/*
 * Bindable progress state made of State, Count, Value and Info. Setting any of these also raises
 * change notifications for the derived properties listed in its setter. The derived flags, ratios
 * and text are computed on each read, so they always reflect the current values. Update and Clear
 * set all four values, then write ToString to the trace when tracing is on. ProgressBarProxy
 * applies each change locally and also forwards it to another IProgressBarUpdate.
 */
using System;
using System.Net.WebSockets;
using System.Runtime.CompilerServices;
using Library = ELTENOR.Library;
using ELTENOR.Library;

namespace ELTENOR.Client
{
    public class ProgressBar : BindableBase, IProgressBar, IProgressBarUpdate
    {
        #region Observable

        private ProgressState _State;
        private int _Count;
        private int _Value;
        private string _Info;

        #endregion

        #region Trace

        TraceSource Trace { get; }
        /// <summary>
        /// Tracing is on whenever a TraceSource was supplied. Subclasses may override this.
        /// </summary>
        protected virtual bool IsTraced => Trace != null;

        #endregion

        #region State

        public ProgressState State
        {
            get
            {
                return _State;
            }
            set
            {
                // The quoted list names every derived property that depends on State. A new
                // derived property must be added to the right lists, or bindings to it will not
                // refresh.
                SetPropertyWithTestedDependants(ref _State, value, @"IsError,IsWarning,IsSuccess,IsCancel,IsMessage,IsDone,IsFinishedAndDone,IsActive,ProgressInfo,MessageState");
            }
        }

        public int Count
        {
            get
            {
                return _Count;
            }
            set
            {
                SetPropertyWithTestedDependants(ref _Count, value, @"IsValued,IsMultiValued,IsEmpty,IsAlive,IsFinished,IsComplete,IsFinishedAndDone,IsActive,Normal,Percent,ProgressInfo");
            }
        }

        public int Value
        {
            get
            {
                return _Value;
            }
            set
            {
                SetPropertyWithTestedDependants(ref _Value, value, @"IsAlive,IsFinished,IsComplete,IsFinishedAndDone,IsActive,Normal,Percent,ProgressInfo");
            }
        }

        public string Info
        {
            get
            {
                // Blank or null text reads back as a fixed placeholder. IsInfo checks the raw
                // field, so it stays false in that case.
                if (!String.IsNullOrWhiteSpace(_Info))
                {
                    return _Info;
                }
                return "No Information";
            }
            set
            {
                SetPropertyWithTestedDependants(ref _Info, value, @"IsInfo");
            }
        }

        public virtual void Clear()
        {
            State = ProgressState.None;
            Count = 0;
            Value = 0;
            // After Clear, Count and Value are both 0, so IsFinished is true and IsComplete is
            // false. IsActive then depends on whether State None counts as done.
            Info = null;
            if (IsTraced)
            {
                Trace?.TraceVerbose(ToString());
            }
        }

        public bool IsValued => Count > 0;

        public bool IsMultiValued => Count > 1;

        public bool IsEmpty => Count <= 0;

        /// <summary>
        /// With Count 0 and Value 0, IsAlive is false and IsFinished is true.
        /// </summary>
        public bool IsAlive => Value < Count;

        public bool IsFinished => Value >= Count;

        public bool IsComplete => IsValued && IsFinished;

        public bool IsError => State == ProgressState.Error;

        public bool IsWarning => State == ProgressState.Warning;

        public bool IsSuccess => State == ProgressState.Success;

        public bool IsCancel => State == ProgressState.Cancel;

        public bool IsMessage => State.IsMessage();

        public bool IsDone => State.IsDone();

        public bool IsFinishedAndDone => IsFinished && IsDone;

        public bool IsActive => !IsFinishedAndDone;

        public double Normal
        {
            get
            {
                // Clamped to the range 0 to 1. Value 3 of Count 4 gives 0.75, Value 5 of 4 gives
                // 1.0, and any zero or negative Value or Count gives 0.0. This also avoids
                // dividing by zero.
                if (Value > 0 && Count > 0)
                {
                    if (Value < Count)
                    {
                        return ((double)Value) / ((double)Count);
                    }
                    return 1.0;
                }
                return 0.0;
            }
        }

        public double Percent
        {
            get
            {
                if (Value > 0 && Count > 0)
                {
                    if (Value < Count)
                    {
                        return ((double)Value) * 100.0 / ((double)Count);
                    }
                    return 100.0;
                }
                return 0.0;
            }
        }

        public string ProgressInfo
        {
            get
            {
                if (Value > 0 && Count > 0)
                {
                    if (Value < Count)
                    {
                        // Integer division truncates, so 2 of 3 shows 66%.
                        int percent = (((int)Value) * 100) / Count;
                        return IsMessage ? $"{State.ToValueString()} - {percent}%" : $"{percent}%";
                    }
                    return IsMessage ? State.ToValueString() : "100%";
                }
                return IsMessage ? State.ToValueString() : "0%";
            }
        }

        #endregion

        #region Message

        /// <summary>
        /// Empty unless the state counts as a message state.
        /// </summary>
        public string MessageState => IsMessage ? State.ToValueString() : "";

        public bool IsInfo => !String.IsNullOrWhiteSpace(_Info);

        #endregion

        public ProgressBar(TraceSource trace)
        {
            Trace = trace;
        }

        #region Change

        public virtual void Update(ProgressState state, int count, int value, string info)
        {
            // Each assignment raises its own notifications, so listeners can see a mix of old and
            // new values until all four are set.
            State = state;
            Count = count;
            Value = value;
            Info = info;
            if (IsTraced)
            {
                Trace?.TraceVerbose(ToString());
            }
        }

        public override string ToString()
        {
            string text = State.ToValueString() + " - " + ProgressInfo;
            return IsInfo ? text + " - " + Info : text;
        }

        #endregion

    }

    public class ProgressBarProxy : ProgressBar
    {
        IProgressBarUpdate Updater { get; }
        public ProgressBarProxy(IProgressBarUpdate updater, TraceSource trace)
            : base(trace)
        {
            Updater = updater;
        }

        public override void Update(ProgressState state, int count, int value, string info)
        {
            // The local copy is updated before forwarding. A null updater simply leaves this as a
            // plain ProgressBar.
            base.Update(state, count, value, info);
            Updater?.Update(state, count, value, info);
        }

        public override void Clear()
        {
            base.Clear();
            Updater?.Clear();
        }
    }
}

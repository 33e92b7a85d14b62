/*
 * Holds one message box's type label, title, detail text, progress state and buttons. The
 * constructor sorts the buttons by position into left, middle and right lists for layout. Monitor
 * and Unlink trace the box opening and closing and pass each call on to every button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JumpDemoPlus.Model;
using ELTENOR.Client;
using ELTENOR.Library;

namespace JumpDemoPlus.Service
{
    public class MessageContext
    {
        public string Type { get; }
        public string Title { get; }
        public string Detail { get; }
        public ProgressState State { get; }
        public bool IsError => State == ProgressState.Error || State == ProgressState.Error;
        public bool IsWarning => State == ProgressState.Warning;
        public string ShortInfo => $"{Type} Message Box '{Title}'";
        public List<MessageContextButton> Buttons { get; }
        public List<MessageContextButton> LeftButtons { get; }
        public List<MessageContextButton> MiddleButtons { get; }
        public List<MessageContextButton> RightButtons { get; }
        public bool IsLeftButtons => LeftButtons?.Count > 0;
        public bool IsMiddleButtons => MiddleButtons?.Count > 0;
        public bool IsRightButtons => RightButtons?.Count > 0;
        public IProgressBar Progress { get; set; }

        public MessageContext(string type, string title, string detail, ProgressState state, IEnumerable<MessageContextButton> buttons)
        {
            Type = type;
            Title = title;
            Detail = detail;
            State = state;
            // Null entries are dropped here. The filtered query runs again for each list below, so
            // every list keeps the input order, and a button whose position is none of the three
            // appears only in Buttons.
            var bs = buttons.Where(b => b != null);
            Buttons = bs.ToList();
            LeftButtons = bs.Where(b => b.Position == MessageContextButtonPosition.Left).ToList();
            MiddleButtons = bs.Where(b => b.Position == MessageContextButtonPosition.Middle).ToList();
            RightButtons = bs.Where(b => b.Position == MessageContextButtonPosition.Right).ToList();
        }
        public MessageContext(string type, string title, string detail, ProgressState state) : this(type, title, detail, state, Enumerable.Empty<MessageContextButton>()) { }
        /// <summary>
        /// The array is turned into a list so the call binds to the IEnumerable constructor;
        /// passing the array itself would bind back to this overload.
        /// </summary>
        public MessageContext(string type, string title, string detail, ProgressState state, params MessageContextButton[] buttons) : this(type, title, detail, state, buttons.ToList()) { }
        /// <summary>
        /// Example: Type "Info", Title "Save" and buttons OK and Cancel give Info Message Box
        /// 'Save' [OK, Cancel]: '…'. A null Detail leaves the final quotes empty.
        /// </summary>
        public override string ToString() => $"{ShortInfo} [{string.Join(", ", Buttons.Select(b => b.Text))}]: '{Detail?.CompactSpace(" \r\n\t")}'";

        public void Monitor()
        {
            AppTrace.Source.TraceInformation($"Opened {this}");
            Buttons.ForEach(b => b.Monitor(this));
        }

        public void Unlink()
        {
            Buttons.ForEach(b => b.Unlink());
            AppTrace.Source.TraceInformation($"Closed {this}");
        }
    }
}

/*
 * Extension helpers on INavigateService that switch the main view, show or query message overlays,
 * and build standard message dialogs. SetView turns a view enum into a fresh main view model. The
 * long ShowMessage overload assembles the buttons and a MessageContext, then passes it to the
 * short ShowMessage, which replaces the overlay. ShowProgress goes down the same path with a
 * progress bar and no default Continue button, and returns the bar so the caller can drive it.
 */
using JumpDemoPlus.Model;
using JumpDemoPlus.Service;
using ELTENOR.Client;
using ELTENOR.Library;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace JumpDemoPlus.ViewModel
{
    public static class NavigateServiceExtensions
    {
        public static void Clear(this INavigateService self)
        {
            self.OverlayViewModel = null;
            self.MainViewModel = null;
        }

        /// <summary>
        /// Always targets the multi-context view.
        /// </summary>
        public static void SetLiveViewModel(this INavigateService self, AppState state, bool clearOverlay = true)
        {
            self.SetView(MainViewTypeEnum.MultiContext, clearOverlay);
        }

        public static void SetView(this INavigateService self, MainViewTypeEnum view, bool clearOverlay = true)
        {
            // The overlay is cleared first, even when the main view does not change.
            if (clearOverlay && self.OverlayViewModel != null)
            {
                self.OverlayViewModel = null;
            }

            // When the requested view is already showing, the existing main view model is kept
            // rather than rebuilt.
            if (view == self.MainView)
            {
                return;
            }

            switch (view)
            {
                case MainViewTypeEnum.ClientLogin:
                    self.MainViewModel = new ClientLoginViewModel();
                    break;
                case MainViewTypeEnum.Config:
                    self.MainViewModel = new ConfigViewModel();
                    break;
                case MainViewTypeEnum.MultiContext:
                    self.MainViewModel = new MultiContextViewModel();
                    break;
                case MainViewTypeEnum.None:
                    self.MainViewModel = null;
                    break;
                // Enum values without a case leave the main view model untouched.
                default:
                    break;
            }
        }

        public static void ShowMessage(this INavigateService self, MessageContext message, string messageId = null)
        {
            self.OverlayViewModel = new MessageViewModel(message, messageId);
        }

        public static string MessageId(this INavigateService self)
        {
            // Returns null when the overlay is not a message view, or when that message has no id.
            var viewModel = self.OverlayViewModel as MessageViewModel;

            return viewModel?.MessageId;
        }

        public static void ShowMessage(this INavigateService self, ICommandService commandService, String type, String title, String detail, ProgressState state, String url = null, Action next = null, IProgressBar progress = null, bool hasContinue = true)
        {
            // By default Continue uses the cancel command when hasContinue is true. A next action
            // replaces it even when hasContinue is false.
            ICommand continueCommand = hasContinue ? commandService.ActionCancelCommand : null;
            
            if (next != null)
            {
                continueCommand = new RelayCommand
                (
                    () =>
                    {
                        next();
                    }
                );
            }

            var buttons = new List<MessageContextButton>();

            // The URL button is added only when url contains non-whitespace text. It always comes
            // before Continue.
            if (!url.IsEmptyOrWhiteSpace())
            {
                buttons.Add(new MessageContextUrlButton(url, commandService.ActionOpenUrlCommand));
            }

            if (continueCommand != null)
            {
                // Continue is added only when a command was chosen above, so the message may end
                // up with no buttons.
                buttons.Add(new MessageContextButton("Continue", continueCommand, MessageContextButtonTypeEnum.Dialog, null, MessageContextButtonPosition.Middle));
            }

            var message = 
                new MessageContext
                (
                    type,
                    title,
                    detail,
                    state,
                    buttons
                );

            if (progress != null)
            {
                message.Progress = progress;
            }
            
            self.ShowMessage(message);
        }

        public static IProgressBar ShowProgress(this INavigateService self, ICommandService commandService, String title, string detail, Action next = null)
        {
            var progress = new ClientProgressBar(ClientProgressType.User);

            // With hasContinue false, the progress message gets a Continue button only when next
            // is supplied.
            self.ShowMessage(commandService, "Progress", title, detail, ProgressState.Active, null, next, progress, false);

            return progress;
        }
    }
}

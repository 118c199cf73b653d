/*
 * Request object that a view-model sends through the MVVM Light messenger, with the presenter
 * view-model as token, to ask a presenter to show a view or a confirmation. The receiver answers
 * by setting ReturnValue.
 */
using GalaSoft.MvvmLight.Command;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using GalaSoft.MvvmLight.Messaging;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;

namespace BRIVOVEX.Core.MVPVM
{
    public class PresenterAction
    {
        public PresenterAction(string key, object viewModel)
        {
            this.Key = key;
            this.ViewModel = viewModel;
        }
        public string Title = "";
        public string Description = "";
        public string Key;
        public object ViewModel;
        public object ReturnValue;
        /// <summary>
        /// Messenger.Default.Send runs the recipients synchronously, so ReturnValue is read after
        /// they have handled the action; it stays null when none sets it.
        /// </summary>
        public static object SendShowViewModel(object presenterVM, string key, object viewModel)
        {
            PresenterAction action = new PresenterAction(key, viewModel);
            Messenger.Default.Send<PresenterAction>(action, presenterVM);
            return action.ReturnValue;
        }
        public static bool ShowConfirmMessage(object presenterVM, string key, object viewModel, string title, string message)
        {
            PresenterAction action = new PresenterAction(key, viewModel);
            action.Title = title;
            action.Description = message;
            Messenger.Default.Send<PresenterAction>(action, presenterVM);
            // A recipient must set ReturnValue to a bool, or the unboxing cast throws.
            return (bool)action.ReturnValue;
        }
    }
}

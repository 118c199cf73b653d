/*
 * Callers set the handlers and Enable flags, then call BindCommands with the elements that should
 * react to the keys. Each handler that is not null gets its own RoutedCommand, and a
 * CommandBinding and KeyBinding for it are added to every given element and recorded in _bindings.
 * UnbindCommands removes exactly those recorded pairs and empties the list. The Enable flags are
 * read through closures each time WPF asks CanExecute, so changing a flag after binding takes
 * effect without binding again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace BRIVOVEX.Core.Utility
{
    /// <summary>
    /// The keyboard shortcuts of a dashboard or editor: each handler that is set gets a command with
    /// its key gesture, bound on the given elements; New, Open, Delete and Copy run only while enabled.
    /// </summary>
    public class HotkeyCommands
    {
        /// <summary>
        /// Each entry keeps the element together with the two binding instances added to it, so
        /// UnbindCommands can remove those same instances; the elements stay referenced until then.
        /// </summary>
        private readonly List<Tuple<UIElement, CommandBinding, InputBinding>> _bindings = new List<Tuple<UIElement, CommandBinding, InputBinding>>();

        public HotkeyCommands()
        {
            // The four flags start true, so these shortcuts work until a caller turns one off; the
            // other shortcuts have no flag and may always run.
            EnableNewHotkey = EnableOpenHotkey = EnableDeleteHotkey = EnableCopyHotkey = true;
        }

        public ExecutedRoutedEventHandler HelpHotkeyCommand { get; set; }
        public ExecutedRoutedEventHandler SaveHotkeyCommand { get; set; }
        public ExecutedRoutedEventHandler NewHotkeyCommand { get; set; }
        public ExecutedRoutedEventHandler OpenHotkeyCommand { get; set; }
        public ExecutedRoutedEventHandler DeleteHotkeyCommand { get; set; }
        public ExecutedRoutedEventHandler RefreshHotkeyCommand { get; set; }
        public ExecutedRoutedEventHandler ValidateHotkeyCommand { get; set; }
        public ExecutedRoutedEventHandler CopyHotkeyCommand { get; set; }
        public ExecutedRoutedEventHandler PrintHotkeyCommand { get; set; }
        public ExecutedRoutedEventHandler NextHotkeyCommand { get; set; }
        public ExecutedRoutedEventHandler PreviousHotkeyCommand { get; set; }
        public ExecutedRoutedEventHandler FirstHotkeyCommand { get; set; }
        public ExecutedRoutedEventHandler LastHotkeyCommand { get; set; }

        public bool EnableNewHotkey { get; set; }
        public bool EnableOpenHotkey { get; set; }
        public bool EnableDeleteHotkey { get; set; }
        public bool EnableCopyHotkey { get; set; }

        public void BindCommands(params FrameworkElement[] parents)
        {
            foreach (var parent in parents)
            {
                // Bind skips null handlers, so only the shortcuts a caller set get bound. Calling
                // BindCommands again with an element that is already bound adds a second set of
                // bindings to it, and UnbindCommands removes both sets.
                Bind(parent, HelpHotkeyCommand, new KeyGesture(Key.F1), () => true);
                Bind(parent, SaveHotkeyCommand, new KeyGesture(Key.S, ModifierKeys.Control), () => true);
                Bind(parent, NewHotkeyCommand, new KeyGesture(Key.N, ModifierKeys.Control), () => EnableNewHotkey);
                Bind(parent, OpenHotkeyCommand, new KeyGesture(Key.O, ModifierKeys.Control), () => EnableOpenHotkey);
                Bind(parent, DeleteHotkeyCommand, new KeyGesture(Key.D, ModifierKeys.Control), () => EnableDeleteHotkey);
                Bind(parent, RefreshHotkeyCommand, new KeyGesture(Key.F5), () => true);
                Bind(parent, ValidateHotkeyCommand, new KeyGesture(Key.F7), () => true);
                Bind(parent, CopyHotkeyCommand, new KeyGesture(Key.C, ModifierKeys.Control | ModifierKeys.Shift), () => EnableCopyHotkey);
                Bind(parent, PrintHotkeyCommand, new KeyGesture(Key.P, ModifierKeys.Control), () => true);
                Bind(parent, NextHotkeyCommand, new KeyGesture(Key.Right, ModifierKeys.Control), () => true);
                Bind(parent, PreviousHotkeyCommand, new KeyGesture(Key.Left, ModifierKeys.Control), () => true);
                Bind(parent, FirstHotkeyCommand, new KeyGesture(Key.Home, ModifierKeys.Control), () => true);
                Bind(parent, LastHotkeyCommand, new KeyGesture(Key.End, ModifierKeys.Control), () => true);
            }
        }

        private void Bind(FrameworkElement parent, ExecutedRoutedEventHandler handler, KeyGesture gesture, Func<bool> enabled)
        {
            if (handler == null || parent == null)
                return;
            // A fresh command per call means no two bindings share a command, so the key gesture
            // on this element reaches only the handler bound with it here.
            var command = new RoutedCommand();
            // enabled() is called on every CanExecute query, so while it returns false the gesture
            // does nothing and the handler is not run.
            var commandBinding = new CommandBinding(command, handler, (s, e) => e.CanExecute = enabled());
            var inputBinding = new KeyBinding(command, gesture);
            parent.CommandBindings.Add(commandBinding);
            parent.InputBindings.Add(inputBinding);
            _bindings.Add(Tuple.Create((UIElement)parent, commandBinding, (InputBinding)inputBinding));
        }

        /// <summary>
        /// Only bindings this instance added are removed, and the element's other bindings stay. A
        /// second call finds the list empty and does nothing.
        /// </summary>
        public void UnbindCommands()
        {
            foreach (var binding in _bindings)
            {
                binding.Item1.CommandBindings.Remove(binding.Item2);
                binding.Item1.InputBindings.Remove(binding.Item3);
            }
            _bindings.Clear();
        }
    }
}

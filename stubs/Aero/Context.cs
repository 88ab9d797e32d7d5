// Replacement of the Aero library's commands: one per name, and the mediator that runs a view
// model's handlers for one of them.
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Aero
{
    public class ContextCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter) { }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public static class Context
    {
        static readonly Dictionary<string, ContextCommand> Commands = new Dictionary<string, ContextCommand>();

        public static ContextCommand Refresh { get { return Get("Refresh"); } }
        public static ContextCommand Rate { get { return Get("Rate"); } }

        public static ContextCommand Get(string name)
        {
            ContextCommand command;
            lock (Commands)
                if (!Commands.TryGetValue(name, out command)) Commands[name] = command = new ContextCommand();
            return command;
        }
    }

    public static class MediaCommands
    {
        public static ContextCommand Play { get { return Context.Get("Play"); } }
        public static ContextCommand Pause { get { return Context.Get("Pause"); } }
        public static ContextCommand Stop { get { return Context.Get("Stop"); } }
        public static ContextCommand NextTrack { get { return Context.Get("NextTrack"); } }
        public static ContextCommand PreviousTrack { get { return Context.Get("PreviousTrack"); } }
    }

    public static class ContextSugar
    {
        public static ICommand GetMediator(ContextObject contextObject, ICommand command, object sender)
        {
            return new Mediator { Handlers = contextObject.ContextOf<CommandContext>(command), Command = command, Sender = sender };
        }

        class Mediator : ICommand
        {
            internal CommandContext Handlers;
            internal ICommand Command;
            internal object Sender;

            public event EventHandler CanExecuteChanged
            {
                add { Command.CanExecuteChanged += value; }
                remove { Command.CanExecuteChanged -= value; }
            }

            public bool CanExecute(object parameter)
            {
                return Handlers.CanExecuteWith(Sender, parameter);
            }

            public void Execute(object parameter)
            {
                Handlers.Execute(Sender, parameter);
            }
        }
    }
}

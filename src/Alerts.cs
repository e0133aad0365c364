/*
 * Describes an alert as a title, a message, button actions and an optional cancel action. Each
 * action pairs a style and label with a callback, and concrete subclasses present the alert
 * through Display.
 */
using System;

namespace Dalvinia
{
	public class AlertAction
	{
        public static AlertAction DefaultCancelAction
        {
            get 
            {
                // Each access builds a new instance, so callers don't share one object. Its
                // callback is null.
                return new AlertAction(AlertActionType.Normal, "Cancel", null);
            }
        }

        public AlertActionType Type;
        public string Title;
        public Action Action;

        public AlertAction(AlertActionType type, string title, Action action)
        {
            this.Type = type;
            this.Title = title;
            this.Action = action;
        }
	}

	public abstract class AlertBase
	{
		public string Title;
		public string Message;
		public AlertAction[] Actions;
        public AlertAction CancelAction;

		public abstract void Display();

        public AlertBase(string title, string message, AlertAction[] actions, AlertAction cancelAction = null)
		{
            this.Title = title;
            this.Message = message;
            this.Actions = actions;
            // When omitted, cancelAction stays null. This base class does not substitute
            // DefaultCancelAction.
            this.CancelAction = cancelAction;
		}
	}
}

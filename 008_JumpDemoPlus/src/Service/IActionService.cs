/*
 * CanAction checks and DoAction runs an ActionTypeEnum with an untyped parameter. ActionPerformed
 * reports each action that is performed.
 */
using System;

namespace JumpDemoPlus.Service
{
	public interface IActionService
	{
		bool CanAction(ActionTypeEnum action, Object param);
		bool DoAction(ActionTypeEnum action, Object param);

		ActionTypeEnum CurrentAction { get; }

		event EventHandler<ActionPerformedEventArgs> ActionPerformed;
	}
}

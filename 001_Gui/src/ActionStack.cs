/*
 * Chains parameterless actions so the most recently pushed one runs first; a wrapping head
 * receives the previous chain and decides whether and when to call it.
 */
using System;

public static class ActionStack
{
  public static readonly System.Action empty = () => { };

	public static void Push(ref System.Action stack, Action<System.Action> head)
	{
		if (stack == null)
			stack = empty;
		if (head != null)
		{
			System.Action tail = stack;
			stack = () => { head(tail); } ;
		}
	}

	public static void Push(ref System.Action stack, System.Action head)
	{
		if (stack == null)
			stack = empty;
		if (head != null)
		{
			System.Action tail = stack;
			stack = () => { head(); tail(); };
		}
	}
}

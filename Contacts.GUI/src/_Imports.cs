/*
 * Declares an empty class whose protected Execute method does nothing.
 */
using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Base;

namespace Contacts.GUI;

public class _Imports
{
	protected void Execute()
	{
	}
}

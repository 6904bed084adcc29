/*
 * Service-collection extension that only writes a console message and registers no services.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Melnevia.Chat.Controls;

public static class IoC
{
	public static void AddControls(this IServiceCollection services)
	{
		Console.WriteLine("Adding controls...");
	}
}

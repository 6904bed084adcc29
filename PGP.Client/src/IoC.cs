/*
 * Registers PGPApp as an application and returns the collection so calls can chain.
 */
using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Base;

using PGP.Client;

public static class IoC
{
  public static IServiceCollection AddPGP(this IServiceCollection services)
  {
    services.AddApplication<PGPApp>();

    return services;
  }
}

/*
 * Server-side control service that does no control work: initialization does nothing, lookups
 * return an empty sequence, and registration only logs a warning naming the control types an
 * application offers.
 */
using Microsoft.Extensions.Logging;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Server.Logic;

public class ServerControlService(ILogger<ServerControlService> logger) : IControlService
{
  private readonly ILogger<ServerControlService> _logger = logger;

  public async Task InitiApplications(
    Dictionary<string, IApp> applications)
  {
    //no control for the server
  }

  /// <summary>
  /// The server shows nothing, so no control is ever found.
  /// </summary>
  public IEnumerable<IControlDefinition> GetControlsShowing(Type controlType) => [];

  public void RegisterControls(IApp application)
  {
    // A null result from GetControls is treated as an empty list, so an application without
    // controls logs no warning.
    var controls = application.GetControls()?.ToList() ??
                   new List<IControlDefinition>();
    if (controls.Any())
      _logger.LogWarning(
        $"controls found, but will be ignred on server. App: {application.Name} controls: {string.Join(", ", controls.Select(c=>c.ControlType))}  ");
  }
}

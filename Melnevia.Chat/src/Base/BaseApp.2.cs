/*
 * Base class for chat apps: subclasses register actions, controls, storage entities and feeds, and
 * callers dispatch actions by name through Run. Init stores the id and platform services before
 * calling OnInit, so registrations that read Id or Services belong in OnInit or later. Run
 * converts the incoming payload to the action's declared argument type with a JSON round trip
 * through SerializationHelper, so TypeResolverSingleton must be configured before Run is called.
 * Every failure while running a matched action comes back wrapped in RunActionException.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Common;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Base.I18N;

namespace Melnevia.Chat.Base;

public abstract class BaseApp<TContext> : IApp<TContext>
    where TContext : IContext
{
    /// <summary>
    /// Run searches this list in registration order, so when two actions match the same name the
    /// first one registered wins.
    /// </summary>
    private readonly List<ApplicationAction<TContext>> _applicationActions = [];
    private readonly List<IControlDefinition> _controlDescriptions = [];
    private List<IStorageDefintion> _storageDescriptions = [];
    private readonly List<IFeedDefinition> _feedDescriptions = [];
    /// <summary>
    /// Empty until Init runs; descriptions and feed definitions read it at the time they are built.
    /// </summary>
    public string Id { get; private set; } = string.Empty;
    public IPlatformServices Services { get; private set; } = null!;
    public virtual bool IsUtility { get; } = false;

    protected BaseApp(ITranslator? translator = null)
    {
        // Without a translator, EmptyTranslator returns each key unchanged.
        Translator = translator ?? new EmptyTranslator();
    }

    public ITranslator Translator { get;  }
    
    public IEnumerable<ApplicationActionDescription> GetActions()
    {
        // Descriptions are rebuilt with the current Id on every call, and ToList returns a
        // snapshot rather than a live view.
        return _applicationActions.Select(action => new ApplicationActionDescription(action, Id)).ToList();
    }

    public virtual bool AllowAnonymous => false;

    public async Task<IPayload> Run(string actionName, TContext context, IPayload? argument = null)
    {
        foreach (var action in _applicationActions)
        {
            var actionDescription = new ApplicationActionDescription(action, this.Id);

            if (actionDescription.MatchesName(actionName))
            {
                try
                {
                    IPayload? args = null;
                    // With no argument the action is called with null and no type conversion
                    // happens.
                    if (argument != null)
                    {
                        // Uses the first declared argument type; if the action declares none,
                        // First throws, and the catch below wraps that exception too.
                        var type = actionDescription.Arguments.First().Type;

                        if (type == typeof(IPayload))
                        {
                            args = argument;
                        }
                        else
                        {
                            // Round-trips through JSON so that a payload of another class with
                            // matching properties becomes the declared argument type.
                            var serialized = argument.Serialize();
                            var deserialized = serialized.Deserialize(type);
                            if (deserialized is IPayload resolvedArgument)
                            {
                                args = resolvedArgument;
                            }
                            else
                            {
                                // If the JSON deserializes to null, the type name in this message
                                // is empty.
                                throw new MelneviaException($"Deserialized payload is not of type IPayload, it is of type {deserialized?.GetType().FullName}");
                            }
                        }
                    }

                    var res = await action.Call(context, args);
                    return res;
                }
                catch (Exception e)
                {
                    // Argument conversion errors and the action's own exceptions are both wrapped,
                    // together with the app id, name, action name and the original argument.
                    throw new RunActionException(this.Id, this.Name, actionName, e, argument);
                }
            }
        }

        // Thrown outside the try, so it is not wrapped in RunActionException.
        throw new InvalidOperationException($"Application action not found for {actionName} in {Name}");
    }

    /// <summary>
    /// Default icon markup, an SVG fragment without an enclosing svg element; subclasses override
    /// it to supply their own.
    /// </summary>
    public virtual string SVGIcon { get; } = "<rect x=\"0\" y=\"0\" width=\"8\" height=\"8\" fill=\"none\" stroke=\"none\" /><path fill=\"currentColor\" d=\"M1.5 0C.67 0 0 .67 0 1.5S.67 3 1.5 3H2v1h-.5C.67 4 0 4.67 0 5.5S.67 7 1.5 7S3 6.33 3 5.5V5h1v.5C4 6.33 4.67 7 5.5 7S7 6.33 7 5.5S6.33 4 5.5 4H5V3h.5C6.33 3 7 2.33 7 1.5S6.33 0 5.5 0S4 .67 4 1.5V2H3v-.5C3 .67 2.33 0 1.5 0zm0 1c.28 0 .5.22.5.5V2h-.5c-.28 0-.5-.22-.5-.5s.22-.5.5-.5zm4 0c.28 0 .5.22.5.5s-.22.5-.5.5H5v-.5c0-.28.22-.5.5-.5zM3 3h1v1H3V3zM1.5 5H2v.5c0 .28-.22.5-.5.5S1 5.78 1 5.5s.22-.5.5-.5zM5 5h.5c.28 0 .5.22.5.5s-.22.5-.5.5s-.5-.22-.5-.5V5z\"/>";
    /// <summary>
    /// Defaults to the runtime type's full name, so each subclass gets a distinct name.
    /// </summary>
    public virtual string Name => GetType().FullName ?? "[not defined]";

    /// <summary>
    /// Id and Services are assigned before OnInit so that registrations made there see both values.
    /// </summary>
    public async Task Init(string id, IPlatformServices services)
    {
        Id = id;
        Services = services;
        await OnInit();
    }

    protected virtual Task OnInit()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// This overload and the two below wrap a typed delegate in the matching ApplicationFunction or
    /// ApplicationAction and add it to the dispatch list.
    /// </summary>
    protected void AddAction<TArgument, TResponse>(Func<TContext, TArgument, Task<TResponse>> func) where TArgument : IPayload where TResponse : IPayload
    {
        AddApplicationAction(new ApplicationFunction<TContext, TArgument, TResponse>(func));
    }

    protected void AddAction<TResponse>(Func<TContext, Task<TResponse>> func) where TResponse : IPayload
    {
        AddApplicationAction(new ApplicationFunction<TContext, TResponse>(func));
    }

    protected void AddAction<TArgs>(Func<TContext, TArgs, Task> action) where TArgs : IPayload
    {
        AddApplicationAction(new ApplicationAction<TContext, TArgs>(action));
    }

    protected void AddApplicationAction(ApplicationAction<TContext> applicationFunction)
    {
        _applicationActions.Add(applicationFunction);
    }

    protected void AddControl<TControl>() where TControl : IMelneviaPayloadControl, IBasePayloadControl, IControlWithContext<TContext>, new()
    {
        // Creates a throwaway TControl only to read its PayloadType. GetType() records the
        // concrete subclass, not BaseApp, as the owning application.
        var cd = new ControlDefinition<TControl>(new Type[] { new TControl().PayloadType }) { ApplicationType = this.GetType() };
        _controlDescriptions.Add(cd);
    }

    public IEnumerable<IControlDefinition> GetControls()
    {
        // Returns the live list, so controls added later appear in sequences enumerated
        // afterwards.
        return _controlDescriptions;
    }

    protected void RegisterEntity<TStorage>() where TStorage : IUserEntity
    {
        var entity = new StorageDefinition<TStorage>();

        // Reads Services, which stays null until Init, so calling this from a constructor throws
        // NullReferenceException.
        entity.JsonSchema = this.Services.SerializationService.GetJsonSchema<TStorage>();
        
        _storageDescriptions.Add(entity);
    }

    public IEnumerable<IStorageDefintion> GetStorageDefinitions()
    {
        return _storageDescriptions;
    }

    protected void RegisterFeed()
    {
        // Captures Id at call time; if called before Init, the feed is recorded with an empty app
        // id.
        _feedDescriptions.Add(new FeedDefinition { AppId = this.Id });
    }

    public IEnumerable<IFeedDefinition> GetFeedDefinitions()
    {
        return _feedDescriptions;
    }
}

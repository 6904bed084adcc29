/*
 * Base for apps that run against a context type. Subclasses register actions, controls, storage
 * entities and feeds, and the host reads them back through the Get methods. Run finds an action by
 * name, shapes the argument into the payload type that action declares, and invokes it. Any
 * failure is wrapped in RunActionException, with the message translated where the app's texts have
 * it. Init sets Id and Services, which are empty until then, and calls OnInit last, so registering
 * inside OnInit sees both.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.Common;

namespace Melnevia.Chat.Base;

public abstract class BaseApp<TContext>(ITranslator? translator = null)
    : IApp<TContext> where TContext : IContext
{
    /// <summary>
    /// Actions are kept in registration order. Run tries them in this order and the first whose
    /// name matches wins.
    /// </summary>
    private readonly List<ApplicationAction<TContext>> _applicationActions = [];
    private readonly List<IControlDefinition> _controlDescriptions = [];
    private List<IStorageDefintion> _storageDescriptions = [];
    private readonly List<IFeedDefinition> _feedDescriptions = [];
    public string Id { get; private set; } = string.Empty;
    public IPlatformServices? Services { get; private set; }
    public virtual bool IsUtility => false;
    /// <summary>
    /// With no translator given, EmptyTranslator echoes each key. Every error message then passes
    /// Run's translation check and is rewrapped with the same text.
    /// </summary>
    public ITranslator Translator { get; } = translator ?? new EmptyTranslator();

    /// <summary>
    /// Descriptions are built fresh on each call and stamped with the current Id, so a call before
    /// Init carries an empty app id.
    /// </summary>
    public IEnumerable<ApplicationActionDescription> GetActions()
    {
        return _applicationActions
            .Select(i => new ApplicationActionDescription(i, Id))
            .ToList();
    }

    public virtual bool AllowAnonymous => false;

    public async Task<IPayload> Run(string actionName, TContext context, IPayload? argument = null)
    {
        foreach (var i in _applicationActions)
        {
            // The description is rebuilt for each action to use its name matching and its declared
            // argument types.
            var description = new ApplicationActionDescription(i, Id);

            if (!description.MatchesName(actionName))
            {
                continue;
            }

            try
            {
                IPayload? payload = null;

                payload = GetPayload(argument, description, payload);

                return await i.Call(context, payload);
            }
            catch (Exception e)
            {
                // A message that is a key of the app's texts is passed on translated. The
                // translators give "[key]" for a key they lack: such a message is passed on as is.
                if (Translator != null && Translator[e.Message] != $"[{e.Message}]")
                {
                    throw new RunActionException(Id, Name, actionName, new Exception(Translator[e.Message], e),
                        argument);
                }

                throw new RunActionException(Id, Name, actionName, e, argument);
            }
        }

        // Reached when no registered action matches the name, including when no actions are
        // registered.
        throw new InvalidOperationException($"Application action not found for {actionName} in {Name}");
    }

    /// <summary>
    /// A null argument reaches the action as null. If the first declared argument is IPayload, or
    /// the argument is of exactly that type, the argument is passed as is; otherwise it is
    /// converted to that type through JSON. An action with no declared arguments makes First throw,
    /// which Run then wraps.
    /// </summary>
    private static IPayload? GetPayload(IPayload? argument, ApplicationActionDescription a, IPayload? payload)
    {
        if (argument != null)
        {
            var type = a.Arguments.First()
                .Type;

            if (type == typeof(IPayload) || argument.GetType() == type)
            {
                payload = argument;
            }
            else
            {
                var argumentTransformed = argument.Serialize().Deserialize(type);

                if (argumentTransformed is IPayload payloadTransformed)
                {
                    payload = payloadTransformed;
                }
                else
                {
                    throw new MelneviaException("Deserialized payload is not of type IPayload, it is of type "
                                             + argumentTransformed?.GetType().FullName);
                }
            }
        }

        return payload;
    }

    public virtual string SVGIcon => """
                                     <rect x="0" y="0" width="8" height="8" fill="none" stroke="none" /><path fill="currentColor" d="M1.5 0C.67 0 0 .67 0 1.5S.67 3 1.5 3H2v1h-.5C.67 4 0 4.67 0 5.5S.67 7 1.5 7S3 6.33 3 5.5V5h1v.5C4 6.33 4.67 7 5.5 7S7 6.33 7 5.5S6.33 4 5.5 4H5V3h.5C6.33 3 7 2.33 7 1.5S6.33 0 5.5 0S4 .67 4 1.5V2H3v-.5C3 .67 2.33 0 1.5 0zm0 1c.28 0 .5.22.5.5V2h-.5c-.28 0-.5-.22-.5-.5s.22-.5.5-.5zm4 0c.28 0 .5.22.5.5s-.22.5-.5.5H5v-.5c0-.28.22-.5.5-.5zM3 3h1v1H3V3zM1.5 5H2v.5c0 .28-.22.5-.5.5S1 5.78 1 5.5s.22-.5.5-.5zM5 5h.5c.28 0 .5.22.5.5s-.22.5-.5.5s-.5-.22-.5-.5V5z"/>
                                     """;

    public virtual string Name => GetType().FullName ?? "[not defined]";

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
    /// Registers an action that takes a typed argument and returns a typed result. The returned
    /// registration can be chained, for example with AsUtility.
    /// </summary>
    protected ApplicationRegistration AddAction<TArgument, TResponse>(
        Func<TContext, TArgument, Task<TResponse>> func)
        where TArgument : IPayload
        where TResponse : IPayload
    {
        return AddApplicationAction(new ApplicationFunction<TContext, TArgument, TResponse>(func));
    }

    /// <summary>
    /// Registers an action that takes no argument and returns a result.
    /// </summary>
    protected ApplicationRegistration AddAction<TResponse>(Func<TContext, Task<TResponse>> func)
        where TResponse : IPayload
    {
        return AddApplicationAction(new ApplicationFunction<TContext, TResponse>(func));
    }

    /// <summary>
    /// Registers an action that takes an argument and returns no payload.
    /// </summary>
    protected ApplicationRegistration AddAction<TArgs>(Func<TContext, TArgs, Task> action) where TArgs : IPayload
    {
        return AddApplicationAction(new ApplicationAction<TContext, TArgs>(action));
    }

    protected ApplicationRegistration AddApplicationAction(
        ApplicationAction<TContext> applicationFunction)
    {
        var function = applicationFunction;
        _applicationActions.Add(function);
        return new ApplicationRegistration(function, this);
    }

    protected void AddControl<TControl>() where TControl : IMelneviaPayloadControl, IBasePayloadControl,
        IControlWithContext<TContext>, new()
    {
        // A throwaway control instance is created only to read the payload type it shows. The
        // definition records this app's runtime type as its owner.
        var control = new ControlDefinition<TControl>((new TControl()).PayloadType)
        {
            ApplicationType = GetType()
        };
        _controlDescriptions.Add(control);
    }

    public IEnumerable<IControlDefinition> GetControls()
    {
        return _controlDescriptions;
    }

    protected void RegisterEntity<TStorage>() where TStorage : IUserEntity
    {
        var definition = new StorageDefinition<TStorage>();
        // Needs Init to have run first, because Services is null before it.
        definition.JsonSchema = Services.SerializationService.GetJsonSchema<TStorage>();
        _storageDescriptions.Add(definition);
    }

    public IEnumerable<IStorageDefintion> GetStorageDefinitions()
    {
        return _storageDescriptions;
    }

    protected void RegisterFeed()
    {
        // AppId is copied at this moment, so a feed registered before Init keeps an empty id.
        _feedDescriptions.Add(new FeedDefinition()
        {
            AppId = Id
        });
    }

    public IEnumerable<IFeedDefinition> GetFeedDefinitions()
    {
        return _feedDescriptions;
    }
}

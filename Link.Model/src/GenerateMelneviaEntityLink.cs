/*
 * Defines request payloads for creating an entity link. The first names an owner, id and type
 * directly. The second is built from an existing payload: it keeps the envelope's D part as Data
 * and records the payload's culture, a caller-supplied description and its runtime type name.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Messaging;

public class GenerateMelneviaEntityLinkRequest : BasePayload
{
    public string OwnerId { get; set; }
    public string Id { get; set; } = string.Empty;
    public string Type { get; set; } = string.Empty;
}

public class GenerateMelneviaPayloadEntityLinkRequest : BasePayload
{
    public GenerateMelneviaPayloadEntityLinkRequest()
    {
    }
    
    public GenerateMelneviaPayloadEntityLinkRequest(IPayload data, IEnveloperService enveloperService, string Description)
    {
        var envelope = enveloperService.GetEnvelope(data);
        Data = envelope.D;
        this.Description = Description;
        // Type comes from payload.GetType(), not the declared type, so a derived payload records
        // the derived class's full name.
        Type = MapPayloadType(data);
        Culture = data.Culture;
    }

    public string Data { get; set; }
    public string Description { get; set; }
    public string Type { get; set; }
    
    public static string MaptToType<T>() where T : IPayload
    {
        return MaptToType(typeof(T));
    }

    public static string MaptToType(Type type)
    {
        return type.FullName;
    }
    
    public static string MapPayloadType(IPayload payload)
    {
        return MaptToType(payload.GetType());
    }
}

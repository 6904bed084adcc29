/*
 * Payload that carries one MelneviaUser profile; User stays null until set.
 */
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Models.Entities;

namespace Profile.Model;

public class GetProfileResponse : BasePayloadWithError
{
    public MelneviaUser User { get; set; }
}

#region

using Melnevia.Chat.Base.Base;
using Melnevia.Chat.Shared.Abstractions;

#endregion

namespace Melnevia.Chat.Base.Server.Abstractions;

/// <summary>
/// Validator that adds an email-format check.
/// </summary>
public interface IEmailValidator : IValidator
{
	bool IsEmailValid(string email);
}

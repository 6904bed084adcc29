namespace Melnevia.Chat.Base.Server.Abstractions;

/// <summary>
/// Validator that adds an email-format check.
/// </summary>
public interface IEmailValidator : IValidator
{
	bool IsEmailValid(string email);
}

/// <summary>
/// Marker shared by validators.
/// </summary>
public interface IValidator
{
}

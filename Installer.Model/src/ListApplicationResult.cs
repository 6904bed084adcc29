/*
 * Reply listing ApplicationInfo entries or reporting an error.
 */
namespace Installer.Model;
using Melnevia.Chat.Abstraction.Base;

public class ListApplicationResult : BasePayloadWithError<List<ApplicationInfo>> { }

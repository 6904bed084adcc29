/*
 * Turns incoming melnevia: URIs into events and builds outgoing https links. HandleUrl routes by
 * host and path to a workflow file, a chat auth token, a Google ID token read from the query or
 * the fragment, or a public link id, and raises each through its own event. Anything else is
 * ignored. GetUrl packs an action, a collation and key/value pairs into a single Base64 query
 * value.
 */
namespace Melnevia.Chat.Abstraction;
using System.Web;

public enum MelneviaAction
{
    NotSet,
    Show,
    LoadAndShow,
    // Names the link server uses: data links, and the answer for an unknown link.
    NotId = LoadAndShow,
    NOT_ACTION = NotSet,
}

public class UrlHandlerService
{
    public event Action<string> WorkflowFileReceived;
    public event Action<string> PublicLinkIdReceived;
    public event Action<string> ChatAuthTokenReceived;
    public event Action<string> GoogleIdTokenReceived;
    
    public void HandleWorkflowFile(string filePath)
    {
        WorkflowFileReceived?.Invoke(filePath);
    }
    
    public void HandleUrl(Uri dataUri)
    {
        // Other schemes, unknown hosts and paths, and links missing their parameter all fall
        // through without raising an event.
        if (dataUri.Scheme != "melnevia")
            return;

        if (dataUri.Host == "workflow")
        {
            var filePath = HttpUtility.ParseQueryString(dataUri.Query).Get("file");
            if (!string.IsNullOrEmpty(filePath))
            {
                HandleWorkflowFile(filePath);
                return;
            }

        } else if (dataUri.Host == "chat")
        {
            if ( dataUri.AbsolutePath == "/authToken")
            {
                var token = HttpUtility.ParseQueryString(dataUri.Query).Get("token");
                // A missing token parameter yields null, which ChatAuthToken drops. An empty value
                // is still raised.
                ChatAuthToken(token);
                return;
            }
            if (dataUri.AbsolutePath == "/google")
            {
                var idToken = HttpUtility.ParseQueryString(dataUri.Query).Get("id_token");
                if (string.IsNullOrWhiteSpace(idToken))
                {
                    idToken = GetFragmentParameter(dataUri.Fragment, "id_token");
                }

                if (!string.IsNullOrWhiteSpace(idToken))
                {
                    GoogleIdTokenReceived?.Invoke(idToken);
                    return;
                }
            }

            if (dataUri.AbsolutePath == "/args")
            {
                var publicLinkId = HttpUtility.ParseQueryString(dataUri.Query).Get("i");
                if (!string.IsNullOrEmpty(publicLinkId))
                {
                    PublicLinkIdReceived?.Invoke(publicLinkId);
                    return;
                }
            }
        }
    }

    private static string? GetFragmentParameter(string? fragment, string key)
    {
        if (string.IsNullOrWhiteSpace(fragment))
        {
            return null;
        }

        // Uri.Fragment keeps the leading '#', which has to be removed before the rest can be
        // parsed as name=value pairs.
        var rawFragment = fragment.StartsWith("#") ? fragment[1..] : fragment;
        if (string.IsNullOrWhiteSpace(rawFragment))
        {
            return null;
        }

        return HttpUtility.ParseQueryString(rawFragment).Get(key);
    }

    private void ChatAuthToken(string token)
    {
        if (token == null) return;
        
        ChatAuthTokenReceived?.Invoke(token);
    }

    /// <summary>
    /// The token is Base64 of its UTF-8 bytes, then URL-escaped. Characters such as '+' and '/' are
    /// percent-encoded in the query value.
    /// </summary>
    public string GenerateEmailRedirectTokenUrl(string token) => "https://auth.chatapp.example/?token=" + Uri.EscapeDataString(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(token)));

    public string GetUrl(MelneviaAction action, string collation, params (string, string)[] arguments)
    {
        var A = "a";
        var C = "c";
        var res = "";
        
        foreach (var (key, value) in arguments)
        {
            // "a" and "c" are reserved for the action and collation written below.
            if (key == A || key == C)
            {
                throw new ArgumentException("Argument key can't be " + A + " or " + C);
            }
            // Values are added as given, without escaping.
            res += key + "=" + value + "&";
        }
        
        // For Show, collation "x" and ("id", "7"), res is "id=7&" and the result is
        // "a=Show&c=x&id=7" before Base64.
        res = A + "=" + action + "&" + C + "=" + collation + "&" + res.TrimEnd('&');
        var base64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(res));
        return "https://chatapp.example/?q=" + base64;
    }

    /// <summary>
    /// Uses the same "i" key that HandleUrl reads on /args links.
    /// </summary>
    public string GetPublicUrl(string id) => "https://chatapp.example/?i=" + id;
}

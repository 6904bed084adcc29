/*
 * Holds a payload with a token and the name of the payload's type, which the JSON converter needs
 * to rebuild the payload.
 */
using Melnevia.Chat.Common;

namespace Melnevia.Chat.Messaging
{    
    public class GenericEnvelope<T> : IPayloadEnvelope<T> where T : class
    {
        private object _d;
        public GenericEnvelope()
        {
        }

        public GenericEnvelope(T d)
        {
            D = d;
        }

        public string TypeName { get; set; }
        public string Token { get; set; }

        public T D
        {
            get
            {
                return _d as T;
            }
            set
            {
                _d = value;
                // TypeName is filled only once, from the first non-null value's runtime type, so a
                // later D of another type keeps the old name.
                if (!string.IsNullOrEmpty(TypeName))
                    return;
                
                TypeName = value == null ? null : TypeResolverSingleton.Resolver.GetTypeName(value.GetType());
            }
        }
    }
}

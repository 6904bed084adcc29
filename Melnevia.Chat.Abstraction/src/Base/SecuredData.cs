/*
 * Holds data only as the encrypted string C. Set encrypts through an ICrypt, optionally for a list
 * of recipients, and Get decrypts C back into a requested type. The generic subtype fixes that
 * type to T.
 */
namespace Melnevia.Chat.Abstraction.Base;
using System;
using System.Threading.Tasks; 
using System.Collections.Generic;

public class SecuredData 
{
    public SecuredData(){}

    public string? C { get; set; }

    public async Task Set(object data, ICrypt crypt, List<string> recipients)
    {
        // Each Set replaces C. The recipients go to the ICrypt overload that takes public keys.
        C = await crypt.Encrypt<object>(data, recipients);
    }

    public async Task Set(object data, ICrypt crypt)
    {
        C = await crypt.Encrypt<object>(data);
    }

    public async Task<object?> Get(ICrypt crypt, Type type)
    {
        return await crypt.Decrypt(C, type);
    }
}

public class SecuredData<T> : SecuredData
{
    public SecuredData() { }

    public async Task Set(T data, ICrypt crypt, List<string> recipients)
    {
        await base.Set(data!, crypt, recipients);
    }
    
    public async Task Set(T data, ICrypt crypt)
    {
        await base.Set(data!, crypt);
    }

    public async Task<T> Get(ICrypt crypt)
    {
        var res = await Get(crypt, typeof(T));
        // Throws InvalidCastException if the decrypted object is not a T.
        return (T)res!;
    }
}

/*
 * Turns a public link response into a storage lookup: its "type" and "id" key/value entries, plus
 * its culture, become a FindInStore request. The lookup runs at initialization and again whenever
 * parameters are set, storing the answer in Result and then asking for a re-render.
 */
using Link.Model;
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction.Client;
using Storage.Client;

namespace Link.GUI;

public partial class Show
{
    [Parameter] 
    public GetPublicLinkResponse? Data { get; set; } = null;
    
    private FindInStoreResult? Result { get; set; } = null;

    [Parameter]
    public IFatClientContext? Context { get; set; }
    
    [Inject]
    private IClientTransport Transport { get; set; } = null!;

    protected override async Task OnInitializedAsync()
    {
        await RequestDataFromStorage();
    }

    protected override async Task OnParametersSetAsync()
    {
        await RequestDataFromStorage();
    }

    /// <summary>
    /// Null when Data is null or no entry has the key; with duplicate keys the first match wins.
    /// </summary>
    private string? MetaValue(string key) => Data?.Data.FirstOrDefault(x => x.K == key)?.V;

    private async Task RequestDataFromStorage()
    {
        if (Data is null)
            return;

        string? repository = MetaValue("type");
        string? id = MetaValue("id");

        FindInStore f = new ()
        {
            Repository = repository,
            Id = id,
            Culture = Data.Culture
        };

        if (!Transport.IsConnected)
            await Transport.Connect();
        
        Result = await Transport.Request<FindInStoreResult>(f, token: null);
        
        await InvokeAsync(StateHasChanged);
    }
}

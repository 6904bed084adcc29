/*
 * Wraps the HugeRTE Blazor editor as a bindable HTML-editing component. It renders one Editor with
 * a per-instance id, the current Value, a configuration built from Height and Placeholder, and a
 * callback that stores each edit before raising ValueChanged.
 */
using HugeRTE.Blazor;
using Microsoft.AspNetCore.Components;

namespace Melnevia.Chat.Controls;

public class HtmlEditorControl : ComponentBase
{
	#region [Parameters]
	[Parameter]
	public string? Value { get; set; }

	[Parameter]
	public EventCallback<string?> ValueChanged { get; set; }

	[Parameter]
	public string ClassName { get; set; } = "";
	
	[Parameter]
	public int Height { get; set; } = 420;

	[Parameter]
	public string? Placeholder { get; set; }

	#endregion
	
	/// <summary>
	/// Rebuilt on every read, so each render passes current Height and Placeholder; a null
	/// Placeholder becomes an empty string.
	/// </summary>
	private Dictionary<string, object?> EditorConf =>
		new Dictionary<string, object?>
		{
			["height"] = Height,
			["menubar"] = false,
			["branding"] = false,
			["placeholder"] = Placeholder ?? "",

			// More features
			["plugins"] =
				"advlist autolink lists link image " +
				"charmap preview anchor searchreplace " +
				"visualblocks code fullscreen insertdatetime " +
				"table wordcount",
			["toolbar"] =
				"undo redo | blocks | " +
				"bold italic underline forecolor | " +
				"alignleft aligncenter alignright alignjustify | " +
				"bullist numlist outdent indent | " +
				"link image table | code preview fullscreen",
		};

	/// <summary>
	/// Generated once per component instance.
	/// </summary>
	private readonly string _id = $"html-editor-{Guid.NewGuid():N}";
	
	protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
	{
		__builder.OpenComponent<Editor>(0);
		__builder.AddComponentParameter(1, "Id", _id);
		__builder.AddComponentParameter(2, "Value", Value);
		__builder.AddComponentParameter(3, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.String?>(this, HandleValueChanged));
		__builder.AddComponentParameter(4, "Conf", EditorConf);
		__builder.AddComponentParameter(5, "ClassName", ClassName);
		__builder.CloseComponent();
	}

	private async Task HandleValueChanged(string? newValue)
	{
		// Stored first so the component keeps the edited text even if the parent doesn't bind it
		// back.
		Value = newValue;
		await ValueChanged.InvokeAsync(newValue);
	}
}

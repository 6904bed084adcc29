/*
 * Renders the ProjectList payload as a card of SDK projects and routes user actions back through
 * the SdkApp application. Each listed project gets an Open button whose handler runs a "Load"
 * action and shows the resulting package in the parent frame. With no projects, the card shows an
 * info alert and a button that creates a new application and then shows a freshly fetched project
 * list. State comes from the base class's Payload, Application, Context and ParentFrame.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Base;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.JSApplication.Models;
using SDK.Client;
using SDK.Model;

namespace SDK.GUI;

/// <summary>
/// Represents the SDK Projects List control.
/// </summary>
public class ProjectsListControl : BasePayloadControlThinClient<ProjectList, SdkApp>
{
    [Inject]
    private IDialogService DialogService { get; set; } = null!;
    [Inject]
    private IJSEngine JSEngine { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container py-4");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "row justify-content-center");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "col-md-8");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "card shadow-sm");
        // The header is emitted as one markup block, so it has a single sequence number.
        builder.AddMarkupContent(8, "<div class=\"card-header bg-primary text-white text-center\"><h4 class=\"mb-0\">SDK Projects</h4></div>");
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "card-body");

        // A null payload, a null D list and an empty list all take the "no projects" branch below.
        var projects = this.Payload?.D;
        if (projects is not null && projects.Any())
        {
            builder.OpenElement(11, "ul");
            builder.AddAttribute(12, "class", "list-group mb-3");
            // Sequence numbers 13 to 27 repeat for every project; Blazor diffs them by position in
            // the code, not by item count.
            foreach (var project in projects)
            {
                builder.OpenElement(13, "li");
                builder.AddAttribute(14, "class", "list-group-item d-flex justify-content-between align-items-center");
                builder.OpenElement(15, "div");
                builder.OpenElement(16, "h6");
                builder.AddAttribute(17, "class", "mb-0");
                builder.AddContent(18, project.Name);
                builder.CloseElement();
                builder.AddMarkupContent(19, "\n");
                builder.OpenElement(20, "small");
                builder.AddAttribute(21, "class", "text-muted");
                builder.AddContent(22, project.Path);
                builder.CloseElement();
                builder.AddMarkupContent(23, "\n");
                builder.OpenElement(24, "button");
                builder.AddAttribute(25, "class", "btn btn-sm btn-outline-primary");
                // C# gives each foreach iteration its own variable, so each button's lambda opens
                // its own project.
                builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenProject(project)));
                builder.AddContent(27, "Open");
                builder.CloseElement();
                // Closes the inner div, so the name, path and button share one div inside the li.
                builder.CloseElement();
                builder.CloseElement();
            }
            // Closes the ul opened at sequence 11.
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(28, "<div class=\"alert alert-info text-center\" role=\"alert\">No SDK projects found. Create a new project to get started.</div>");
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "d-grid gap-2 col-6 mx-auto mt-3");
            builder.OpenElement(31, "button");
            builder.AddAttribute(32, "class", "btn btn-primary btn-lg");
            builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateNewProject));
            builder.AddContent(34, "Create New Project");
            builder.CloseElement();
            builder.CloseElement();
        }

        // These five closes match, in reverse, the card-body, card, col-md-8, row and container
        // elements.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private async Task OpenProject(MelneviaApplicationProject project)
    {
        // The application's "Load" action receives the project and returns a JSApplicationPackage.
        var loadResult = await this.RunAction<JSApplicationPackage>("Load", project);
        this.ParentFrame.Show(loadResult);
    }

    private async Task CreateNewProject()
    {
        // With no Application, the click does nothing.
        if(this.Application is not null)
        {
            var newProject = await this.Application.CreatNewApplication(this.Context);
            // Re-fetches the list so the new project appears instead of the empty-state prompt.
            await this.RefreshProjectsList();
        }
    }

    private async Task RefreshProjectsList()
    {
        if(this.Application is not null)
        {
            var projects = await this.Application.ListProjects(this.Context);
            // Hands the fresh project list to the parent frame to show.
            await this.ParentFrame.Show(projects);
        }
    }
}

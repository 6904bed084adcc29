using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Base;
using Melnevia.Chat.JSApplication.Models;
using SDK.Model;
using System.Diagnostics;
using System.Text.RegularExpressions;


namespace SDK.Client;

/// <summary>
/// Thin-client app whose actions work directly on the file system under the user's documents
/// folder; it holds no project state of its own.
/// </summary>
public class SdkApp : BaseThinClientApp
{

    private readonly IApplicationManager applicationManager;

    public SdkApp(ITranslator<Translations> translator,
        IApplicationManager applicationManager)
        : base(translator)
    {
        this.applicationManager = applicationManager;
    }

    /// <summary>
    /// Each action is keyed by its request type, and Load also by its result type, so every request
    /// type should map to only one handler.
    /// </summary>
    protected override Task OnInit()
    {
        AddAction<MelneviaApplicationProject>(CreatNewApplication);
        AddAction<CSharpApplicationProject>(CreateNewApplicationCSharp);
        AddAction<MelneviaApplicationProject, JSApplicationPackage>(Load);
        AddAction<ProjectList>(ListProjects);
        return base.OnInit();
    }
    public async Task<JSApplicationPackage> Load(IThinClientContext context, MelneviaApplicationProject project)
    {
        //Load the application from the package
        if (project == null || string.IsNullOrEmpty(project.Path))
        {
            throw new MelneviaException("Project path is invalid.");
        }

        // Projects are only loaded from within the projects folder
        if (!IsInsideFolder(ProjectFiles.GetProjectsFolder(), project.Path))
        {
            throw new MelneviaException("Project path is outside the projects folder: " + project.Path);
        }

        // Check if the project directory exists
        if (!Directory.Exists(project.Path))
        {
            throw new MelneviaException("Project directory does not exist: " + project.Path);
        }

        // Check if main.js exists in the project
        string mainJsPath = Path.Combine(project.Path, "main.js");
        if (!File.Exists(mainJsPath))
        {
            throw new MelneviaException("main.js file does not exist in the project directory: " + project.Path);
        }


        // check if package.json exists to get app Id
        string packageJsonPath = Path.Combine(project.Path, "package.json");
        if (!File.Exists(packageJsonPath))
        {
            throw new MelneviaException("package.json file does not exist in the project directory: " + project.Path);
        }
        // Read appId from package.json
        string packageJsonContent = await File.ReadAllTextAsync(packageJsonPath);
        // Reads appId by pattern rather than parsing JSON, so a trailing comment after the value
        // does not get in the way. Only the first match counts, and the value
        // cannot contain a quote.
        var appIdMatch = Regex.Match(packageJsonContent, @"""appId"":\s*""([^""]+)""");
        // On success this pattern always yields two groups, so Success is the check that decides.
        if (!appIdMatch.Success || appIdMatch.Groups.Count < 2)
        {
            throw new MelneviaException("Application ID not found in package.json: " + packageJsonPath);
        }
        string appId = appIdMatch.Groups[1].Value;

        // Verify that the appId is a valid GUID format
        if (!Guid.TryParse(appId, out Guid parsedAppId))
        {
            throw new MelneviaException("Invalid Application ID format in package.json: " + appId);
        }


        // The user is checked only after all file checks, so an anonymous caller with a bad
        // project still gets the file error first.
        if (context.User == null)
        {
            throw new MelneviaException("Anonymous users cannot load applications.");
        }
        // Check if the application is already installed using a local app id
        string userId = context.User.Id;
        // The installed key is the JS application's local id, user and app joined as
        // JSApplicationWrapper.GenerateLocalId joins them: user "u1" with appId "3f2b…" gives
        // "u1_-_3f2b…". The same appId is therefore allowed once per user.
        string localAppId = $"{userId}_-_{appId}";
        var installedApp = applicationManager.GetApplications()
            .ToList()
            .FirstOrDefault(e => e.Key == localAppId);
        // When nothing matches, FirstOrDefault yields the default element. This check relies on
        // that default having a null Key.
        if (installedApp.Key != null)
        {
            throw new MelneviaException("Application with ID " + localAppId + " is already installed.");
        }





        // First load all content into a jspackage.
        var jsPackage = new JSApplicationPackage
        {
            AuthorId = context.User.Id,
            ApplicationId = appId,
            Name = project.Name
        };
        // Read all files from the project directory
        var files = Directory.GetFiles(project.Path, "*.*", SearchOption.AllDirectories);

        // The search is recursive, so package.json, README.md and any other file in the folder or
        // its subfolders are included.
        foreach (var file in files)
        {
            jsPackage.Files.Add(new JSApplicationFile(file));
        }

        // No installation   
        // Return the package with fully loaded JSApplicationFile objects
        return jsPackage;
    }

    /// <summary>
    /// Compares via a relative path. If base is C:\Docs, then C:\Docs\P gives "P" (inside) and
    /// C:\Other gives "..\Other" (outside). A path on another drive comes back rooted and counts as
    /// outside.
    /// </summary>
    private static bool IsInsideFolder(string baseFolder, string path)
    {
        string fullBase = Path.GetFullPath(baseFolder);
        string fullPath = Path.GetFullPath(path);
        string relative = Path.GetRelativePath(fullBase, fullPath);
        // The base folder itself gives "." and counts as inside. Separators are checked after
        // "..", so a folder named "..x" is still treated as inside.
        return !Path.IsPathRooted(relative)
            && relative != ".."
            && !relative.StartsWith(".." + Path.DirectorySeparatorChar)
            && !relative.StartsWith(".." + Path.AltDirectorySeparatorChar);
    }




    /// <summary>
    /// Scans the whole documents folder recursively. Unreadable subfolders are skipped.
    /// C# projects have no package.json and are not
    /// listed.
    /// </summary>
    public async Task<ProjectList> ListProjects(IThinClientContext context)
    {
        // Get the projects folder from ProjectFiles
        string projectFolder = ProjectFiles.GetProjectsFolder();

        // Get all package.json files
        var files = Directory.GetFiles(projectFolder, "package.json",
            new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true, AttributesToSkip = 0 });

        // Process each package.json file
        var result = new List<MelneviaApplicationProject>();
        foreach (var file in files)
        {
            string? project = Path.GetDirectoryName(file);
            if (project != null)
            {
                // Get the complete path using Path.GetFullPath
                string projectPath = Path.GetFullPath(project);

                // Read the package.json to extract the project name
                string projectName = "unnamed-project";
                // Only the read and parse are guarded. If they fail, the project is still listed
                // under the default name.
                try
                {
                    string packageContent = await File.ReadAllTextAsync(file);

                    // Use regex to find the name property
                    var nameMatch = Regex.Match(packageContent, @"""name"":\s*""([^""]+)""");
                    // Takes the first "name" pair anywhere in the file, which may sit inside a
                    // nested object.
                    if (nameMatch.Success && nameMatch.Groups.Count > 1)
                    {
                        projectName = nameMatch.Groups[1].Value;
                    }
                }
                catch (Exception)
                {
                    // If we can't read or parse the package.json, use the default name
                }

                var projectInfo = new MelneviaApplicationProject
                {
                    Path = projectPath,
                    Name = projectName
                };

                result.Add(projectInfo);
            }
        }
        return new ProjectList
        {
            D = result
        };
    }

    /// <summary>
    /// A new appId is generated on every call, while the name comes from only 400 combinations. If
    /// a name repeats and its folder already holds entries, a unique suffix is added to the name.
    /// </summary>
    public async Task<MelneviaApplicationProject> CreatNewApplication(IThinClientContext context)
    {
        // Generate a unique application ID
        string appId = Guid.NewGuid().ToString();
        // Create project with random name using factory method
        string projectName = ProjectFiles.GenerateRandomProjectName();
        // The folder is created inside GetProjectsFolder(), so it passes Load's folder check and
        // is found by ListProjects.
        string tempFolder = ProjectFiles.GetProjectFolder(projectName);
        if (Directory.EnumerateFileSystemEntries(tempFolder).Any())
        {
            projectName += "." + Guid.NewGuid().ToString("N");
            tempFolder = ProjectFiles.GetProjectFolder(projectName);
        }

        // Create the main.js file
        string mainJs = Path.Combine(tempFolder, "main.js");
        string content = ProjectFiles.GetMain();
        // Write the demo content to the main.js file
        await File.WriteAllTextAsync(mainJs, content);


        // This appId is what Load later reads back and combines with the user id.
        string packageJson = Path.Combine(tempFolder, "package.json");
        string packageContent = ProjectFiles.GetPackageFile(appId, projectName);
        await File.WriteAllTextAsync(packageJson, packageContent);




        string readmePath = Path.Combine(tempFolder, "README.md");
        string readmeContent = ProjectFiles.GetReadme(projectName);
        await File.WriteAllTextAsync(readmePath, readmeContent);

        // Return the path
        return new MelneviaApplicationProject
        {
            Path = tempFolder,
            Name = projectName
        };
    }

    /// <summary>
    /// C# projects go under CSharpProjects. They have no main.js or package.json, so Load and
    /// ListProjects never pick them up.
    /// </summary>
    public async Task<CSharpApplicationProject> CreateNewApplicationCSharp(IThinClientContext context)
    {
        // Create project with random name using factory method
        string projectName = ProjectFiles.GenerateRandomProjectName();
        string tempFolder = ProjectFiles.GetCSharpProjectFolder(projectName);
        if (Directory.EnumerateFileSystemEntries(tempFolder).Any())
        {
            projectName += "." + Guid.NewGuid().ToString("N");
            tempFolder = ProjectFiles.GetCSharpProjectFolder(projectName);
        }

        // Create the .csproj file
        string csprojPath = Path.Combine(tempFolder, $"{projectName}.csproj");
        // The csproj targets net9.0, as does the TargetFramework in the returned project info, so
        // change both together.
        string csprojContent = ProjectFiles.GetCSharpProjectFile();
        await File.WriteAllTextAsync(csprojPath, csprojContent);

        // Create the Program.cs file
        string programCsPath = Path.Combine(tempFolder, "Program.cs");
        // The generated namespace swaps dots for underscores, e.g. "Swift_Panda". It must match
        // the one in GetSimpleAppFile so Program finds SimpleApp without a using directive.
        string programContent = ProjectFiles.GetCSharpProgramFile(projectName);
        await File.WriteAllTextAsync(programCsPath, programContent);

        // Create README.md
        string readmePath = Path.Combine(tempFolder, "README.md");
        string readmeContent = ProjectFiles.GetCSharpReadme(projectName);
        await File.WriteAllTextAsync(readmePath, readmeContent);

        // Create .gitignore
        string gitignorePath = Path.Combine(tempFolder, ".gitignore");
        string gitignoreContent = ProjectFiles.GetCSharpGitignore();
        await File.WriteAllTextAsync(gitignorePath, gitignoreContent);

        // Create SimpleApp.cs
        string simpleAppPath = Path.Combine(tempFolder, "SimpleApp.cs");
        string simpleAppContent = ProjectFiles.GetSimpleAppFile(projectName);
        await File.WriteAllTextAsync(simpleAppPath, simpleAppContent);

        // Create Translation.resx
        string translationPath = Path.Combine(tempFolder, "Translation.resx");
        string translationContent = ProjectFiles.GetTranslationResxFile(projectName);
        await File.WriteAllTextAsync(translationPath, translationContent);

        // Return the C# project info
        return new CSharpApplicationProject
        {
            Path = tempFolder,
            Name = projectName,
            ProjectType = "ConsoleApp",
            TargetFramework = "net9.0",
            Description = $"A new C# console application: {projectName}"
        };
    }

    /// <summary>
    /// Provides methods for managing project files and directories in the Melnevia SDK
    /// </summary>
    public static class ProjectFiles
    {
        /// <summary>
        /// Gets the contents of the README file for Melnevia applications
        /// </summary>
        /// <returns>The README file contents as a string</returns>
        public static string GetReadme(string projectName)
        {
            return $@"# {projectName}

## Overview
This is a plugin for the Melnevia Chat application. It provides additional functionality to enhance the chat experience.

## Description
{projectName} is a JavaScript-based plugin that integrates with the Melnevia Chat ecosystem.
Notice that application ID is generated by the system and is unique to each application. Togethere with userid it is used to identify the application in the system.


## Features
- Feature 1: Description pending
- Feature 2: Description pending

## Installation
This plugin can be installed directly from the Melnevia Chat application.

## Development
This project was created using the Melnevia SDK.

## License
ISC License
";
        }

        /// <summary>
        /// Gets the contents of the package.json file for Melnevia applications
        /// </summary>
        /// <returns>The package.json file contents as a string</returns>
        public static string GetPackageFile(string appId, string projectName)
        {
            // Load's pattern matches the quoted appId pair.
            return $@"{{
  ""name"": ""{projectName}"",
  ""version"": ""1.0.0"",
  ""description"": ""A Melnevia SDK Application"",
  ""main"": ""main.js"",
  ""appId"": ""{appId}"",
  ""scripts"": {{
    ""test"": ""echo \""Error: no test specified\"" && exit 1"",
    ""start"": ""node main.js""
  }},
  ""author"": """",
  ""license"": ""ISC"",
  ""dependencies"": {{}}
}}";
        }

        /// <summary>
        /// Gets the contents of the main.js file for Melnevia applications
        /// </summary>
        /// <returns>The main.js file contents as a string</returns>
        public static string GetMain()
        {
            // Each action's functionName must name an exported function here, and resultTypeName
            // must equal a payloadTypes title, e.g. 'HelloResponse'.
            string mainContent = @"

export function callApi()
{
    console.log('Hello World');
    return null;
};


export function helloWorld()
{
    return {
        message: 'Hello World from Melnevia SDK',
        timestamp: new Date().toISOString()
    };
};

export const manifest = {
    description: 'A simple SDK for MelneviaA simple test app for melnevia',
    actions:[
        {
            name: 'Hello World',
            description: 'Says hello world',
            functionName: 'helloWorld',
            resultTypeName: 'HelloResponse'
        },
        {
            name: 'Call API',
            description: 'Calls the API and returns a message',
            functionName: 'callApi'
        }
    ],
    payloadTypes: 
    [
        {
            type: 'object',
            title: 'HelloResponse',
            additionalProperties: false,
            properties: {
                message: {
                    type: 'string',
                    description: 'The hello world message'
                },
                timestamp: {
                    type: 'string',
                    format: 'date-time',
                    description: 'The timestamp of the message'
                }
            },
            required: ['message', 'timestamp']
        },
        {
            type: 'object',
            title: 'CallRequest',
            additionalProperties: false,
            properties: {
                message: {
                    type: 'string',
                    description: 'The hello world message'
                },
                timestamp: {
                    type: 'string',
                    format: 'date-time',
                    description: 'The timestamp of the message'
                }
            },
            required: ['message', 'timestamp']
        }
    ]
};


";



            return mainContent;
        }
        /// <summary>
        /// Gets the project folder path in documents directory
        /// </summary>
        /// <returns>The full path to the Melnevia project folder</returns>
        /// <remarks>Creates directory if it doesn't exist</remarks>
        public static string GetProjectFolder(string? folderName = null)
        {
            // Get base projects folder
            string projectsFolder = GetProjectsFolder();

            // Construct project folder path
            string projectFolderPath = Path.Combine(
                projectsFolder,
                "Melnevia.SDK.Client",
                "Projects",
                folderName ?? IdProvider.Get());

            // Create directory if it doesn't exist
            if (!Directory.Exists(projectFolderPath))
                Directory.CreateDirectory(projectFolderPath);

            // An existing folder is reused as is, so files already in it remain. With no name,
            // IdProvider.Get() supplies the folder name.
            return projectFolderPath;
        }

        /// <summary>
        /// Gets the parent projects folder path
        /// </summary>
        /// <returns>The user's documents folder, or the temp folder as a fallback</returns>
        public static string GetProjectsFolder()
        {
            // Get user's documents folder path
            string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

            // If MyDocuments folder isn't accessible, use a fallback
            if (string.IsNullOrEmpty(documentsPath))
            {
                // Fallback to user's temp directory
                documentsPath = Path.GetTempPath();
            }
            // The temp-folder fallback also changes the base used by Load's folder check and by
            // ListProjects.
            return documentsPath;
        }

        /// <summary>
        /// Generates a random project name with format [proper noun].[proper noun]
        /// </summary>
        /// <returns>A random project name</returns>
        public static string GenerateRandomProjectName()
        {
            // Twenty words in each list give 20 × 20 = 400 possible names.
            string[] firstWords = { "swift", "clever", "bright", "mystic", "cosmic",
                    "digital", "azure", "golden", "emerald", "ruby",
                    "silky", "noble", "vivid", "rapid", "stellar",
                    "radiant", "serene", "verdant", "crimson", "sapphire" };

            string[] secondWords = { "panda", "falcon", "whisper", "nebula", "comet",
                    "spark", "phoenix", "glacier", "harbor", "meadow",
                    "summit", "breeze", "ocean", "river", "forest",
                    "voyage", "horizon", "echo", "pulse", "nexus" };

            // A new Random instance is created on every call. Nothing tracks names already used.
            Random random = new Random();
            string firstWord = firstWords[random.Next(firstWords.Length)];
            string secondWord = secondWords[random.Next(secondWords.Length)];

            // Capitalize first letters for proper noun format
            firstWord = char.ToUpper(firstWord[0]) + firstWord.Substring(1);
            // Every word is lowercase and non-empty, so indexing [0] is always valid.
            secondWord = char.ToUpper(secondWord[0]) + secondWord.Substring(1);

            // Produces e.g. "Swift.Panda". The same value serves as folder name, csproj name and,
            // with dots replaced, namespace.
            return $"{firstWord}.{secondWord}";
        }

        /// <summary>
        /// Gets the C# project folder path in documents directory
        /// </summary>
        /// <returns>The full path to the Melnevia C# project folder</returns>
        /// <remarks>Creates directory if it doesn't exist</remarks>
        public static string GetCSharpProjectFolder(string? folderName = null)
        {
            // Get base projects folder
            string projectsFolder = GetProjectsFolder();

            // Construct project folder path
            string projectFolderPath = Path.Combine(
                projectsFolder,
                "Melnevia.SDK.Client",
                "CSharpProjects",
                folderName ?? IdProvider.Get());

            // Create directory if it doesn't exist
            if (!Directory.Exists(projectFolderPath))
                Directory.CreateDirectory(projectFolderPath);

            return projectFolderPath;
        }
        /// <summary>
        /// Gets the contents of the C# project file
        /// </summary>
        /// <returns>The .csproj file contents as a string</returns>
        public static string GetCSharpProjectFile()
        {
            return @"<Project Sdk=""Microsoft.NET.Sdk"">

  <PropertyGroup>
    <OutputType>Exe</OutputType>
    <TargetFramework>net9.0</TargetFramework>
    <ImplicitUsings>enable</ImplicitUsings>
    <Nullable>enable</Nullable>
  </PropertyGroup>

  <ItemGroup>
    <PackageReference Include=""Melnevia.Abstractions"" Version=""*"" />
    <PackageReference Include=""Melnevia.Base"" Version=""*"" />
  </ItemGroup>

</Project>";
        }

        /// <summary>
        /// Gets the contents of the C# Program.cs file
        /// </summary>
        /// <param name="projectName">The name of the project</param>
        /// <returns>The Program.cs file contents as a string</returns>
        public static string GetCSharpProgramFile(string projectName)
        {
            return $@"// {projectName} - A C# Console Application
// Created by Melnevia SDK

using System;

namespace {projectName.Replace(".", "_")};

class Program
{{
    static void Main(string[] args)
    {{
        Console.WriteLine(""Hello World from {projectName}!"");
        Console.WriteLine(""This is a C# application created using Melnevia SDK."");
        Console.WriteLine($""Current time: {{DateTime.Now}}"");
        
        // Test SimpleApp creation
        var simpleApp = new SimpleApp();
        Console.WriteLine($""SimpleApp initialized: {{simpleApp.GetType().Name}}"");
        Console.WriteLine($""Localized message: {{simpleApp.GetLocalizedMessage()}}"");
        
        if (args.Length > 0)
        {{
            Console.WriteLine(""Command line arguments:"");
            for (int i = 0; i < args.Length; i++)
            {{
                Console.WriteLine($""  [{{i}}]: {{args[i]}}"");
            }}
        }}
        
        // Only wait for input if running interactively
        if (Environment.UserInteractive && !Console.IsInputRedirected)
        {{
            Console.WriteLine(""Press any key to exit..."");
            Console.ReadKey();
        }}
    }}
}}";
        }

        /// <summary>
        /// Gets the contents of the C# README file
        /// </summary>
        /// <param name="projectName">The name of the project</param>
        /// <returns>The README.md file contents as a string</returns>
        public static string GetCSharpReadme(string projectName)
        {
            return $@"# {projectName}

## Overview
This is a C# console application created using the Melnevia SDK.

## Description
{projectName} is a .NET 9.0 console application that demonstrates basic C# functionality.

## Features
- Console input/output
- Command line argument processing
- Date/time display
- Basic C# language features

## Build and Run
To build and run this application:

```bash
# Build the project
dotnet build

# Run the project
dotnet run

# Run with arguments
dotnet run -- arg1 arg2 arg3
```

## Requirements
- .NET 9.0 SDK or later
- Any IDE that supports C# (Visual Studio, Visual Studio Code, JetBrains Rider, etc.)

## Project Structure
- `Program.cs` - Main application entry point
- `{projectName}.csproj` - Project configuration file
- `README.md` - This file

## Development
This project was created using the Melnevia SDK for rapid C# application development.

## License
MIT License - Feel free to modify and distribute as needed.
";
        }

        /// <summary>
        /// Gets the contents of the C# .gitignore file
        /// </summary>
        /// <returns>The .gitignore file contents as a string</returns>
        public static string GetCSharpGitignore()
        {
            return @"# Build results
[Dd]ebug/
[Dd]ebugPublic/
[Rr]elease/
[Rr]eleases/
x64/
x86/
[Aa][Rr][Mm]/
[Aa][Rr][Mm]64/
bld/
[Bb]in/
[Oo]bj/
[Ll]og/

# Visual Studio 2015/2017 cache/options directory
.vs/

# Visual Studio Code cache/options directory
.vscode/

# JetBrains Rider
.idea/

# User-specific files
*.rsuser
*.suo
*.user
*.userosscache
*.sln.docstates

# Mono auto generated files
mono_crash.*

# Build Results
[Dd]ebug/
[Dd]ebugPublic/
[Rr]elease/
[Rr]eleases/
x64/
x86/
[Ww][Ii][Nn]32/
[Aa][Rr][Mm]/
[Aa][Rr][Mm]64/
bld/
[Bb]in/
[Oo]bj/
[Ll]og/
[Ll]ogs/

# MSTest test Results
[Tt]est[Rr]esult*/
[Bb]uild[Ll]og.*

# NUnit
*.VisualState.xml
TestResult.xml
nunit-*.xml

# .NET Core
project.lock.json
project.fragment.lock.json
artifacts/

# StyleCop
StyleCopReport.xml

# Files built by Visual Studio
*_i.c
*_p.c
*_h.h
*.ilk
*.meta
*.obj
*.iobj
*.pch
*.pdb
*.ipdb
*.pgc
*.pgd
*.rsp
*.sbr
*.tlb
*.tli
*.tlh
*.tmp
*.tmp_proj
*_wpftmp.csproj
*.log
*.vspscc
*.vssscc
.builds
*.pidb
*.svclog
*.scc

# OS generated files
.DS_Store
.DS_Store?
._*
.Spotlight-V100
.Trashes
ehthumbs.db
Thumbs.db
";
        }

        /// <summary>
        /// Gets the contents of the SimpleApp.cs file that extends BaseThinClientApp
        /// </summary>
        /// <param name="projectName">The project name</param>
        /// <returns>The SimpleApp.cs file contents as a string</returns>
        public static string GetSimpleAppFile(string projectName)
        {
            // Same replacement as GetCSharpProgramFile, so both generated files share one
            // namespace.
            string namespaceName = projectName.Replace(".", "_");
            return $@"// {projectName} SimpleApp - A Thin Client Application
// Created by Melnevia SDK

using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Base;

namespace {namespaceName};

public class SimpleApp : BaseThinClientApp
{{
    public SimpleApp() : base(null)
    {{
    }}

    protected override Task OnInit()
    {{
        // Initialize the thin client application
        // Add your application logic here
        return Task.CompletedTask;
    }}

    public string GetLocalizedMessage()
    {{
        // Example method that could use translations
        return ""Welcome to SimpleApp!"";
    }}
}}
";
        }

        /// <summary>
        /// Gets the contents of the Translation.resx file
        /// </summary>
        /// <param name="projectName">The project name</param>
        /// <returns>The Translation.resx file contents as a string</returns>
        public static string GetTranslationResxFile(string projectName)
        {
            // projectName is inserted into the XML without escaping. Names from
            // GenerateRandomProjectName hold only letters and a dot.
            string content = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n";
            content += "<root>\n";
            content += "  <xsd:schema id=\"root\" xmlns=\"\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:msdata=\"urn:schemas-microsoft-com:xml-msdata\">\n";
            content += "    <xsd:import namespace=\"http://www.w3.org/XML/1998/namespace\" />\n";
            content += "    <xsd:element name=\"root\" msdata:IsDataSet=\"true\">\n";
            content += "      <xsd:complexType>\n";
            content += "        <xsd:choice maxOccurs=\"unbounded\">\n";
            content += "          <xsd:element name=\"metadata\">\n";
            content += "            <xsd:complexType>\n";
            content += "              <xsd:sequence>\n";
            content += "                <xsd:element name=\"value\" type=\"xsd:string\" minOccurs=\"0\" />\n";
            content += "              </xsd:sequence>\n";
            content += "              <xsd:attribute name=\"name\" use=\"required\" type=\"xsd:string\" />\n";
            content += "              <xsd:attribute name=\"type\" type=\"xsd:string\" />\n";
            content += "              <xsd:attribute name=\"mimetype\" type=\"xsd:string\" />\n";
            content += "              <xsd:attribute ref=\"xml:space\" />\n";
            content += "            </xsd:complexType>\n";
            content += "          </xsd:element>\n";
            content += "          <xsd:element name=\"assembly\">\n";
            content += "            <xsd:complexType>\n";
            content += "              <xsd:attribute name=\"alias\" type=\"xsd:string\" />\n";
            content += "              <xsd:attribute name=\"name\" type=\"xsd:string\" />\n";
            content += "            </xsd:complexType>\n";
            content += "          </xsd:element>\n";
            content += "          <xsd:element name=\"data\">\n";
            content += "            <xsd:complexType>\n";
            content += "              <xsd:sequence>\n";
            content += "                <xsd:element name=\"value\" type=\"xsd:string\" minOccurs=\"0\" msdata:Ordinal=\"1\" />\n";
            content += "                <xsd:element name=\"comment\" type=\"xsd:string\" minOccurs=\"0\" msdata:Ordinal=\"2\" />\n";
            content += "              </xsd:sequence>\n";
            content += "              <xsd:attribute name=\"name\" type=\"xsd:string\" use=\"required\" />\n";
            content += "              <xsd:attribute name=\"type\" type=\"xsd:string\" />\n";
            content += "              <xsd:attribute name=\"mimetype\" type=\"xsd:string\" />\n";
            content += "              <xsd:attribute ref=\"xml:space\" />\n";
            content += "            </xsd:complexType>\n";
            content += "          </xsd:element>\n";
            content += "          <xsd:element name=\"resheader\">\n";
            content += "            <xsd:complexType>\n";
            content += "              <xsd:sequence>\n";
            content += "                <xsd:element name=\"value\" type=\"xsd:string\" minOccurs=\"0\" msdata:Ordinal=\"1\" />\n";
            content += "              </xsd:sequence>\n";
            content += "              <xsd:attribute name=\"name\" type=\"xsd:string\" use=\"required\" />\n";
            content += "            </xsd:complexType>\n";
            content += "          </xsd:element>\n";
            content += "        </xsd:choice>\n";
            content += "      </xsd:complexType>\n";
            content += "    </xsd:element>\n";
            content += "  </xsd:schema>\n";
            content += "  <resheader name=\"resmimetype\">\n";
            content += "    <value>text/microsoft-resx</value>\n";
            content += "  </resheader>\n";
            content += "  <resheader name=\"version\">\n";
            content += "    <value>2.0</value>\n";
            content += "  </resheader>\n";
            content += "  <resheader name=\"reader\">\n";
            content += "    <value>System.Resources.ResXResourceReader, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value>\n";
            content += "  </resheader>\n";
            content += "  <resheader name=\"writer\">\n";
            content += "    <value>System.Resources.ResXResourceWriter, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value>\n";
            content += "  </resheader>\n";
            content += "  <data name=\"WelcomeMessage\" xml:space=\"preserve\">\n";
            content += "    <value>Welcome to the application!</value>\n";
            content += "  </data>\n";
            content += "  <data name=\"AppName\" xml:space=\"preserve\">\n";
            // AppName carries the project name, e.g. "Swift.Panda".
            content += $"    <value>{projectName}</value>\n";
            content += "  </data>\n";
            content += "  <data name=\"Description\" xml:space=\"preserve\">\n";
            content += "    <value>This is a localized C# application created with Melnevia SDK.</value>\n";
            content += "  </data>\n";
            content += "</root>";

            return content;
        }
    }


}

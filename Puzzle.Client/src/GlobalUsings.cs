global using System.Numerics;
global using Puzzle.Client;
global using Melnevia.Chat.Client.Base;
global using System.ComponentModel;
global using Melnevia.Chat.Base;
global using Melnevia.Chat.Client.Controls;
global using Microsoft.AspNetCore.Components;

global using Chat.Client;

global using Melnevia.Chat.Base.Attributes;

global using Chat.Client;


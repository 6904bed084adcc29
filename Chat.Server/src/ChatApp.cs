/*
 * Serves a conversation-based chat on the server: handlers registered at init let an authenticated
 * user open or create a conversation with a set of users, list, load and rename their
 * conversations, send payloads and fetch stored payloads by entry id. Membership lives in
 * ConversationMember rows, one per user per conversation, and every handler that takes a
 * conversation id first checks that the sender has such a row. A sent payload is stored as a
 * CommunicationLine whose id is also added as an Entry on the conversation, then pushed to every
 * member. LoadChatPayloads later resolves those entry ids back to lines, and conversation
 * responses carry the members' public keys alongside the conversation data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Chat.Model;
using Chat.Model.Messages;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Abstraction.Models.Entities;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Base.Server;

namespace Chat.Server;

/// <summary>
/// Handlers keep conversation state in the context's repository; the only field is the static lock
/// that serializes payload saving.
/// </summary>
public class ChatApp : BaseServerApp
{
    public ChatApp() : base(null)
    {
    }

    protected override Task ServerOnInit()
    {
        // NewData is registered with a request type alone; its output reaches clients through the
        // Comms sends inside it, including one back to the sender.
        AddAction<SendChatPayloadRequest>(NewData);
        AddAction<OpenConversationRequest, ConversationWithCryptResponse>(GetConversation);
        AddAction<RenameConversationRequest, BasePayload>(RenameConversation);
        AddAction<ListOfConversationsRequest, ListOfConversationsResponse>(ListConversations);
        AddAction<LoadConversationRequest, LoadConversationResponse>(LoadConversation);
        AddAction<EntriesPayloadsRequest, EntriesPayloadsResponse>(LoadChatPayloads);

        return Task.CompletedTask;
    }

    private async Task<EntriesPayloadsResponse> LoadChatPayloads(IMelneviaServerContext ctx, EntriesPayloadsRequest request)
    {
        if (ctx.IsNotAuthenticated()) throw new MelneviaException("Not authenticated");
        if (string.IsNullOrWhiteSpace(request.ConversationId)) throw new MelneviaException( "ConversationId is null");
        // Membership is tested in one query on both conversation and sender; a null or empty
        // result counts as not a member.
        var conversationMember = ctx.Repository.Find<ConversationMember>(e => e.ConversationId == request.ConversationId && e.UserId == ctx.MelneviaIdSender);
        if (conversationMember == null || !conversationMember.Any()) throw new MelneviaException("Not a member of this conversation");
        var conversation = await ctx.Repository.FindById<Conversation>(request.ConversationId);
        // Keeps only requested ids that belong to this conversation's entries, so ids from other
        // conversations are dropped; e.g. request [a, x] against entries {a, b} yields [a].
        var listOfEntries = request.D.Where(e => conversation.Entries.Any(ce => ce.Id == e)).ToList();
        // Returning early skips the line query when no requested id survived the filter.
        if (!listOfEntries.Any()) return new EntriesPayloadsResponse { D = [] };
        
        // Entry ids can be matched against line ids because SavePayload gives each Entry the id of
        // its inserted CommunicationLine.
        var listOfPayloads = ctx.Repository.Query<CommunicationLine>().Where(e => e.Id != null && listOfEntries.Contains(e.Id) ).ToList();
        return new EntriesPayloadsResponse { D = listOfPayloads };
    }

    public async Task<LoadConversationResponse> LoadConversation(IMelneviaServerContext ctx, LoadConversationRequest request)
    {
        if (ctx.IsNotAuthenticated()) throw new NotAuthenticated();

        // The member rows are loaded once and serve both the membership check and the list of
        // users to describe.
        var listOfMembers = ctx.Repository.Find<ConversationMember>(e => e.ConversationId == request.Id);
        if (!listOfMembers.Any(e => e.UserId == ctx.MelneviaIdSender)) throw new MelneviaException("Not a member of this conversation");

        var conversation = await ctx.Repository.FindById<Conversation>(request.Id);

        var listOfUsers = listOfMembers.Select(e => e.UserId).ToList();

        // PublicKeys and Participants are both projected from this same user set, so they describe
        // the same users.
        var usersInThisConversation = ctx.Repository.Find<MelneviaUser>(e => listOfUsers.Contains(e.Id));
        LoadConversationResponse result = new LoadConversationResponse();
        result.D = new ConversationWithCryptResponse()
        {
            ConversationData = conversation,
            PublicKeys = usersInThisConversation.Select(u => u.PublicKey).ToList(),
            Participants = usersInThisConversation.Select( e => new UserReference(){Id = e.Id, DisplayName = e.Name}).ToList(),
        };
        return result;
    }

    public Task<ListOfConversationsResponse> ListConversations(IMelneviaServerContext ctx, ListOfConversationsRequest request)
    {
        if (ctx.IsNotAuthenticated())
        {
            // Unlike the other handlers, this one reports a missing login as an error response
            // instead of throwing.
            var response = new ListOfConversationsResponse().WithError(Translator, request, "NotAuthenticated");
            return Task.FromResult(response);
        }

        // Only conversations where the sender has a member row are listed; their ids then filter
        // the conversation query.
        var listOfConversations = ctx.Repository.Find<ConversationMember>(e => e.UserId == ctx.MelneviaIdSender)
            .Select(e => e.ConversationId);


        var conversations = ctx.Repository.Query<Conversation>().Where( e => listOfConversations.Contains(e.Id)).Select(e => new ConversationReference()
        {
            Id = e.Id,
            Name = e.Title,
        }).ToList() ;
        return Task.FromResult(new ListOfConversationsResponse() { Conversations = conversations });
    }

    public async Task<ConversationWithCryptResponse> GetConversation(IMelneviaServerContext ctx, OpenConversationRequest request)
    {
        if (ctx.IsNotAuthenticated()) throw new Exception("Not authenticated");
        if (!request.Users.Contains(ctx.MelneviaIdSender)) throw new Exception("Sender is not in conversation");
        // Runs after the sender check, so a single-element list holding only the sender is
        // rejected here unless a new conversation (a room of one) is asked for; the count is of
        // list entries, not distinct users.
        if (request.Users.Count < 2 && !request.CreateNew) throw new Exception("Conversation with self not allowed");

        ctx.InitApplicationStorage(ctx.MelneviaIdSender, this.Id);

        var sortedUsers = request.Users.Order().ToList();
        // usersString is the key compared below against each candidate conversation's own member
        // key.
        var usersString = string.Join(' ', sortedUsers);

        // Any conversation with at least one requested user is a candidate, and all its members
        // are then fetched so its full member set is known; e.g. a chat {A, B, C} is found through
        // A, but its key "A B C" does not match "A B".
        var allChatsWithThoseUsers = ctx.Repository.Find<ConversationMember>(c => sortedUsers.Contains(c.UserId));
        var conversationIds = allChatsWithThoseUsers.Select(e => e.ConversationId).Distinct().ToList();
        var allMembersOfThoseChats = ctx.Repository.Find<ConversationMember>(c => conversationIds.Contains(c.ConversationId));

        // Filter where conversations contains only sorted users -> parse into strings and compare, grouping the chats
        var allChats = allMembersOfThoseChats.GroupBy(e => e.ConversationId)
            .Select(e => new
                {
                    Conversation = e.Key,
                    Users = string.Join(' ', e.Select(u => u.UserId).Order())
                })
            .ToList();

        // Both strings are built from ordered user ids joined by spaces, so {B, A} and {A, B}
        // produce the same key "A B" and reopen the same conversation instead of creating a
        // duplicate.
        // CreateNew always makes a new conversation, even beside one of the same users.
        var existingChat = request.CreateNew ? null : allChats.FirstOrDefault(e => e.Users == usersString);

        Conversation conversation;
        if (existingChat ==  null)
        {
            var newConversation = new Conversation();

            // Works on a copy; Remove drops the first occurrence of the sender, so the title joins
            // the other users' names, and for a room of one it is an empty string.
            var listWithoutMe = sortedUsers.ToList();
            listWithoutMe.Remove(ctx.MelneviaIdSender);

            var userNames = ctx.Repository.Query<MelneviaUser>().Where(e => listWithoutMe.Contains(e.Id))
                .Select(e => e.Name);

            newConversation.Title = string.Join(' ', userNames );

            conversation = await ctx.Repository.Insert(newConversation);; 

            // Adds one member row per requested user, sender included, so later key lookups and
            // membership checks find the new conversation.
            foreach (var requestUser in sortedUsers)
            {
                var conversationEntry = new ConversationMember()
                {
                    ConversationId = conversation.Id,
                    UserId = requestUser,
                };

                await ctx.Repository.Insert(conversationEntry);
            }
        }
        else
        {
            conversation = await ctx.Repository.FindById<Conversation>(existingChat.Conversation);
        }
        
        // Keys and participants come from the requested users, which for a matched chat are
        // exactly its members.
        var usersInThisConversation = ctx.Repository.Find<MelneviaUser>(e => sortedUsers.Contains(e.Id));
        var keys = usersInThisConversation.Select( u => u.PublicKey).ToList();

        var response = new ConversationWithCryptResponse()
        {
            ConversationData = conversation,
            PublicKeys = keys,
            Participants = usersInThisConversation.Select( e => new UserReference(){Id = e.Id, DisplayName = e.Name}).ToList(),
        };

        return response;
    }
    
    public async Task<BasePayload> RenameConversation(IMelneviaServerContext ctx, RenameConversationRequest request)
    {
        if (ctx.IsNotAuthenticated()) throw new NotAuthenticated();
        // Only members may rename, and the new title replaces the old one as given.
        var listOfMembers = ctx.Repository.Find<ConversationMember>(e => e.ConversationId == request.ConversationId);
        if (!listOfMembers.Any(e => e.UserId == ctx.MelneviaIdSender)) throw new MelneviaException("Not a member of this conversation");

        var conversation = await ctx.Repository.FindById<Conversation>(request.ConversationId);
        conversation.Title = request.Title;
        await ctx.Repository.Update(conversation);
        // An empty payload acknowledges the rename.
        return new BasePayload();
    }

    public async Task NewData (IMelneviaServerContext context, SendChatPayloadRequest incomingText)
    {
        if (context.IsNotAuthenticated()) throw new Exception("Not authenticated");
        // The null-conditional also turns a null request into this error instead of a null
        // dereference.
        if (incomingText?.ConversationId == null) throw new Exception("ConversationId is null");
        var conversationMember = context.Repository.Find<ConversationMember>(e => e.ConversationId == incomingText.ConversationId)
            .ToList();

        // The member list is materialized once and used both for this check and for the fan-out
        // below.
        if (conversationMember.FirstOrDefault(cm => cm.UserId == context.MelneviaIdSender) == null)
        {
            throw new Exception("Not a member of this conversation");
        }

        // Saving happens before any push so every push can carry the id of the stored line, which
        // LoadChatPayloads can return later.
        var conversationAndLine = await SavePayload(context, incomingText.ConversationId, incomingText.D);

        // Every member, the sender too, gets the payload; sends are awaited one by one, so if a
        // Send throws, later members are not reached.
        foreach (var member in conversationMember)
        {
            var request = new IncomingChatPayloadRequest()
            {
                D = incomingText.D,
                Id = conversationAndLine.line.Id,
                AuthorId = context.MelneviaIdSender,
                ConversationId = incomingText.ConversationId,
            }.Respond(incomingText);

            await context
                .Comms
                .Send(request, member.UserId);
        }
    }
    /// <summary>
    /// A single static slot serializes SavePayload across all instances in the process and across
    /// all conversations.
    /// </summary>
    private static readonly SemaphoreSlim SavePayloadLock = new SemaphoreSlim(1, 1);

    private static async Task<(Conversation conversation, CommunicationLine line)> SavePayload(IMelneviaServerContext context, string conversationId, SecuredData incomingText)
    {
        await SavePayloadLock.WaitAsync();
        try
        {
            // The conversation is read inside the lock so the read, the Entries add and the Update
            // below form one step.
            var conversation = await context.Repository
                .FindById<Conversation>(conversationId);

            // Only the C part of the SecuredData goes into the line.
            var line = new CommunicationLine()
            {
                D = incomingText.C
            };

            // We save only encrypted data
            var commLine = await context
                .Repository
                .Insert(line);

            // The entry reuses the line's id, linking the conversation's entry list to stored
            // lines.
            var conversationEntry = new Entry()
            {
                Id = commLine.Id,
                AuthorId = context.MelneviaIdSender,
                AltText = incomingText.ToString(),
            };

            // Two concurrent saves on the same conversation would otherwise each add to a stale
            // copy and one Update would overwrite the other's entry.
            conversation.Entries.Add(conversationEntry);

            await context.Repository.Update(conversation);

            return (conversation, commLine);
        }
        finally
        {
            // Releasing in finally keeps a failed insert or update from leaving the slot held and
            // blocking every later save.
            SavePayloadLock.Release();
        }
    }
}

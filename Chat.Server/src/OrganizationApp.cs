/*
 * Serves organization requests for signed-in users: listing the caller's organizations with the
 * rooms they can see, creating an organization with the caller as owner, linking and unlinking
 * conversations, and switching an organization between archived and active. ServerOnInit registers
 * each handler under its request and response types. Every handler begins with RequireUser or
 * RequireOrganizationMember, which throw before any repository read or write when the sender is
 * not authenticated or not a member. Memberships and room links are repository rows queried on
 * each call, and the class keeps no state of its own.
 */
using Chat.Model;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Base.Server;

namespace Chat.Server
{
    public class OrganizationApp : BaseServerApp
    {
        /// <summary>
        /// Binds each request type to its handler. The link, unlink and archive actions reply with
        /// an empty BasePayload.
        /// </summary>
        protected override Task ServerOnInit()
        {
            AddAction<ListOrganizationsRequest, ListOrganizationsResponse>(ListOrganizations);
            AddAction<CreateOrganizationRequest, CreateOrganizationResponse>(CreateOrganization);
            AddAction<LinkOrganizationRoomRequest, BasePayload>(LinkRoom);
            AddAction<UnlinkOrganizationRoomRequest, BasePayload>(UnlinkRoom);
            AddAction<ArchiveOrganizationRequest, BasePayload>(ArchiveOrganization);
            AddAction<UnarchiveOrganizationRequest, BasePayload>(UnarchiveOrganization);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Builds the list in three stages. Membership rows give organization ids, those ids load
        /// the organizations, and each organization keeps only rooms whose conversation still
        /// exists and that the caller also belongs to. An organization with no visible rooms is
        /// still listed, with an empty Rooms list.
        /// </summary>
        public async Task<ListOrganizationsResponse> ListOrganizations(
            IMelneviaServerContext context,
            ListOrganizationsRequest request)
        {
            var userId = RequireUser(context);
            // Materialised to a list so the next query can test each organization id with
            // Contains.
            var organizationIds = context.Repository
                .Find<OrganizationMemberEntity>(member => member.UserId == userId)
                .Select(member => member.OrganizationId)
                .ToList();
            var organizations = context.Repository
                .Find<OrganizationEntity>(organization => organizationIds.Contains(organization.Id))
                .ToList();
            var response = new ListOrganizationsResponse();

            foreach (var organization in organizations)
            {
                var overview = new OrganizationOverview
                {
                    Id = organization.Id,
                    Name = organization.Name,
                    Status = organization.Status
                };
                var roomLinks = context.Repository
                    .Find<OrganizationRoomEntity>(room => room.OrganizationId == organization.Id);

                foreach (var roomLink in roomLinks)
                {
                    // A room the caller is not in is skipped rather than treated as an error. So
                    // two members of one organization can see different rooms: with rooms A and B
                    // linked and the caller only in A, only A is listed.
                    var isConversationMember = context.Repository
                        .Find<ConversationMember>(member =>
                            member.ConversationId == roomLink.ConversationId && member.UserId == userId)
                        .Any();

                    if (!isConversationMember)
                        continue;

                    // A link whose conversation no longer loads is skipped, and the link row
                    // itself is left in place.
                    var conversation = await context.Repository.FindById<Conversation>(roomLink.ConversationId);

                    if (conversation == null)
                        continue;

                    overview.Rooms.Add(new OrganizationRoomReference
                    {
                        ConversationId = conversation.Id,
                        Name = conversation.Title,
                        ApplicationIds = conversation.ApplicationIds
                    });
                }

                response.Organizations.Add(overview);
            }

            // Sorting happens after assembly, using the default string comparer. OrderBy is
            // stable, so organizations with equal names keep their repository order.
            response.Organizations = response.Organizations
                .OrderBy(organization => organization.Name)
                .ToList();
            return response;
        }

        public async Task<CreateOrganizationResponse> CreateOrganization(
            IMelneviaServerContext context,
            CreateOrganizationRequest request)
        {
            var userId = RequireUser(context);
            // Trimming runs before validation. "  Acme  " is stored as "Acme", a null name becomes
            // null and fails the check, and the 100-character limit applies to the trimmed text.
            var name = request.Name?.Trim();

            if (string.IsNullOrWhiteSpace(name) || name.Length > 100)
                throw new MelneviaException("Organization name must be between 1 and 100 characters");

            // Status is not set here, so the entity keeps its default status. The response
            // overview below also leaves Status unset.
            var organization = await context.Repository.Insert(new OrganizationEntity
            {
                Id = IdProvider.Get(),
                Name = name
            });

            // The role is stored as "Owner", but RequireOrganizationMember only checks that a
            // membership row exists. Any member can therefore link, unlink, archive and unarchive.
            await context.Repository.Insert(new OrganizationMemberEntity
            {
                Id = IdProvider.Get(),
                OrganizationId = organization.Id,
                UserId = userId,
                Role = "Owner"
            });
            return new CreateOrganizationResponse
            {
                Organization = new OrganizationOverview
                {
                    Id = organization.Id,
                    Name = organization.Name
                }
            };
        }

        /// <summary>
        /// Linking needs membership in the organization and in the conversation, and the
        /// conversation must exist. SaveRoomLink then makes a repeated link a no-op.
        /// </summary>
        public async Task<BasePayload> LinkRoom(
            IMelneviaServerContext context,
            LinkOrganizationRoomRequest request)
        {
            // Organization membership is checked before the conversation id is validated. A
            // non-member therefore gets the membership error even when the conversation id is
            // empty.
            var userId = RequireOrganizationMember(context, request.OrganizationId);

            if (string.IsNullOrWhiteSpace(request.ConversationId))
                throw new MelneviaException("Conversation is required");

            var isConversationMember = context.Repository
                .Find<ConversationMember>(member =>
                    member.ConversationId == request.ConversationId && member.UserId == userId)
                .Any();

            if (!isConversationMember)
                throw new MelneviaException("Not a member of this conversation");

            var conversation = await context.Repository.FindById<Conversation>(request.ConversationId);

            if (conversation == null)
                throw new MelneviaException("Conversation not found");

            await SaveRoomLink(context, request.OrganizationId, request.ConversationId);
            return new BasePayload();
        }

        /// <summary>
        /// Unlike LinkRoom, this does not load the conversation, so a link to a missing
        /// conversation can still be removed while the caller has a ConversationMember row for it.
        /// Every matching link row is deleted, and finding none still counts as success.
        /// </summary>
        public async Task<BasePayload> UnlinkRoom(
            IMelneviaServerContext context,
            UnlinkOrganizationRoomRequest request)
        {
            var userId = RequireOrganizationMember(context, request.OrganizationId);

            if (string.IsNullOrWhiteSpace(request.ConversationId))
                throw new MelneviaException("Conversation is required");

            var isConversationMember = context.Repository
                .Find<ConversationMember>(member =>
                    member.ConversationId == request.ConversationId && member.UserId == userId)
                .Any();

            if (!isConversationMember)
                throw new MelneviaException("Not a member of this conversation");

            var roomLinks = context.Repository
                .Find<OrganizationRoomEntity>(room =>
                    room.OrganizationId == request.OrganizationId &&
                    room.ConversationId == request.ConversationId);

            foreach (var roomLink in roomLinks)
            {
                // Deletion goes by id, so a row with a blank id cannot be addressed and is passed
                // over.
                if (!string.IsNullOrWhiteSpace(roomLink.Id))
                    await context.Repository.Delete<OrganizationRoomEntity>(roomLink.Id);
            }

            return new BasePayload();
        }

        /// <summary>
        /// The current status is not checked, so archiving an already archived organization just
        /// writes the same status again.
        /// </summary>
        public async Task<BasePayload> ArchiveOrganization(
            IMelneviaServerContext context,
            ArchiveOrganizationRequest request)
        {
            RequireOrganizationMember(context, request.OrganizationId);
            var organization = await context.Repository.FindById<OrganizationEntity>(request.OrganizationId);

            if (organization == null)
                throw new MelneviaException("Organization not found");

            organization.Status = OrganizationStatus.Archived;
            await context.Repository.Update(organization);
            return new BasePayload();
        }

        /// <summary>
        /// Mirrors ArchiveOrganization, setting Active without checking the previous status.
        /// </summary>
        public async Task<BasePayload> UnarchiveOrganization(
            IMelneviaServerContext context,
            UnarchiveOrganizationRequest request)
        {
            RequireOrganizationMember(context, request.OrganizationId);
            var organization = await context.Repository.FindById<OrganizationEntity>(request.OrganizationId);

            if (organization == null)
                throw new MelneviaException("Organization not found");

            organization.Status = OrganizationStatus.Active;
            await context.Repository.Update(organization);
            return new BasePayload();
        }

        /// <summary>
        /// Both conditions must pass. The whitespace check means MelneviaIdSender is non-null on
        /// return, which is what the null-forgiving operator asserts.
        /// </summary>
        private static string RequireUser(IMelneviaServerContext context)
        {
            if (context.IsNotAuthenticated() || string.IsNullOrWhiteSpace(context.MelneviaIdSender))
                throw new NotAuthenticated();

            return context.MelneviaIdSender!;
        }

        /// <summary>
        /// Returns the sender's id so handlers can reuse it for their conversation checks without a
        /// second lookup.
        /// </summary>
        private static string RequireOrganizationMember(IMelneviaServerContext context, string organizationId)
        {
            var userId = RequireUser(context);
            var isMember = context.Repository
                .Find<OrganizationMemberEntity>(member =>
                    member.OrganizationId == organizationId && member.UserId == userId)
                .Any();

            if (!isMember)
                throw new MelneviaException("Not a member of this organization");

            return userId;
        }

        /// <summary>
        /// Looks for an existing link first and returns without writing if one is found, so linking
        /// the same room repeatedly leaves a single row.
        /// </summary>
        private static async Task SaveRoomLink(
            IMelneviaServerContext context,
            string organizationId,
            string conversationId)
        {
            var exists = context.Repository
                .Find<OrganizationRoomEntity>(room =>
                    room.OrganizationId == organizationId && room.ConversationId == conversationId)
                .Any();

            if (exists)
                return;

            await context.Repository.Insert(new OrganizationRoomEntity
            {
                Id = IdProvider.Get(),
                OrganizationId = organizationId,
                ConversationId = conversationId
            });
        }
    }
}

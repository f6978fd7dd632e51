/*
 * Registers, removes and lists notification user entries through three MediatR requests, each
 * handled with the unit of work's repository for that entity. The entity is written with its full
 * namespace because the enclosing namespace Application.Features.NotificationUsers is found before
 * the using directive. Without the full name, NotificationUsers would resolve to that namespace
 * instead of the class.
 */
using Application.Interfaces.Repositories;
using AutoMapper;
using Domain.Entities.Notification;
using MediatR;
using Shared.Wrapper;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Application.Features.NotificationUsers.Commands.AddNotificationUser
{
    public class AddNotificationUserCommand : IRequest<Result<int>>
    {
        public string UserId { get; set; }
    }

    /// <summary>
    /// The mapper is used only to build the entity from the command.
    /// </summary>
    internal class AddNotificationUserCommandHandler : IRequestHandler<AddNotificationUserCommand, Result<int>>
    {
        private readonly IUnitOfWork<int> _unitOfWork;
        private readonly IMapper _mapper;

        public AddNotificationUserCommandHandler(IUnitOfWork<int> unitOfWork, IMapper mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        public async Task<Result<int>> Handle(AddNotificationUserCommand command, CancellationToken cancellationToken)
        {
            // The command is mapped to a new entity, added and committed, and the id is read from
            // the entity that AddAsync returned once the commit has run. Each call adds a new
            // entry, even for a user id that is already registered.
            var notificationUser = await _unitOfWork.Repository<Domain.Entities.Notification.NotificationUsers>().AddAsync(_mapper.Map<Domain.Entities.Notification.NotificationUsers>(command));
            await _unitOfWork.Commit(cancellationToken);
            return await Result<int>.SuccessAsync(notificationUser.Id, "Notification User Saved");
        }
    }
}

namespace Application.Features.NotificationUsers.Commands.DeleteNotificationUser
{
    /// <summary>
    /// Deletion is by the entry's own Id, not by its user id.
    /// </summary>
    public class DeleteNotificationUserCommand : IRequest<Result<int>>
    {
        public int Id { get; set; }

        public DeleteNotificationUserCommand(int id)
        {
            Id = id;
        }
    }

    internal class DeleteNotificationUserCommandHandler : IRequestHandler<DeleteNotificationUserCommand, Result<int>>
    {
        private readonly IUnitOfWork<int> _unitOfWork;

        public DeleteNotificationUserCommandHandler(IUnitOfWork<int> unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        public async Task<Result<int>> Handle(DeleteNotificationUserCommand command, CancellationToken cancellationToken)
        {
            var repository = _unitOfWork.Repository<Domain.Entities.Notification.NotificationUsers>();
            // The entry is fetched first, so a missing id returns a failure instead of a delete;
            // the success result carries the removed entry's id.
            var notificationUser = await repository.GetByIdAsync(command.Id);
            if (notificationUser == null) return await Result<int>.FailAsync("Notification User Not Found!");

            await repository.DeleteAsync(notificationUser);
            await _unitOfWork.Commit(cancellationToken);
            return await Result<int>.SuccessAsync(notificationUser.Id, "Notification User Deleted");
        }
    }
}

namespace Application.Features.NotificationUsers.Queries
{
    public class GetAllNotificationUsersQuery : IRequest<Result<List<GetAllNotificationUsersQueryResponse>>>
    {
    }

    public class GetAllNotificationUsersQueryResponse
    {
        public int Id { get; set; }
        public string UserId { get; set; }
    }

    internal class GetAllNotificationUsersQueryHandler : IRequestHandler<GetAllNotificationUsersQuery, Result<List<GetAllNotificationUsersQueryResponse>>>
    {
        private readonly IUnitOfWork<int> _unitOfWork;
        private readonly IMapper _mapper;

        public GetAllNotificationUsersQueryHandler(IUnitOfWork<int> unitOfWork, IMapper mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        public async Task<Result<List<GetAllNotificationUsersQueryResponse>>> Handle(GetAllNotificationUsersQuery request, CancellationToken cancellationToken)
        {
            // Every registered entry is returned as an Id and UserId pair, unfiltered and unpaged.
            var notificationUsers = await _unitOfWork.Repository<Domain.Entities.Notification.NotificationUsers>().GetAllAsync();
            return await Result<List<GetAllNotificationUsersQueryResponse>>.SuccessAsync(_mapper.Map<List<GetAllNotificationUsersQueryResponse>>(notificationUsers));
        }
    }
}

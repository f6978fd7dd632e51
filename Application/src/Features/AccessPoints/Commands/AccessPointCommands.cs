/*
 * Creates, updates and deletes access points through MediatR handlers that share one pattern:
 * fetch or build the entity from the unit of work's repository, change it, commit, and wrap the id
 * in a Result. Add and edit share one command, where an Id of 0 means create. Any other Id must
 * name an existing access point, or the handler fails without committing. Deleting looks the
 * record up first and fails the same way when it is absent.
 */
using Application.Interfaces.Repositories;
using AutoMapper;
using Domain.Entities.AccessPoint;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Shared.Wrapper;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Application.Features.AccessPoints.Commands.AddEdit
{
    public class AddEditAccessPointCommand : IRequest<Result<int>>
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public bool NotifyHosts { get; set; }
        public List<AccessPointGroupAccess> GroupAccess { get; set; } = new();
        public List<AccessPointCardTierAccess> CardTierAccess { get; set; } = new();
    }

    internal class AddEditAccessPointCommandHandler : IRequestHandler<AddEditAccessPointCommand, Result<int>>
    {
        private readonly IUnitOfWork<int> _unitOfWork;
        private readonly IMapper _mapper;

        public AddEditAccessPointCommandHandler(IUnitOfWork<int> unitOfWork, IMapper mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        public async Task<Result<int>> Handle(AddEditAccessPointCommand command, CancellationToken cancellationToken)
        {
            var repository = _unitOfWork.Repository<AccessPoint>();
            // Editing loads both link lists together with the access point, so the mapping below
            // works on the stored link rows rather than on empty lists.
            var accessPoint = command.Id == 0 ? new AccessPoint() : await repository.Entities
                .Include(x => x.GroupAccess).Include(x => x.CardTierAccess)
                .FirstOrDefaultAsync(x => x.Id == command.Id, cancellationToken);
            if (accessPoint == null) return await Result<int>.FailAsync("Access Point Not Found!");

            _mapper.Map(command, accessPoint);
            // Only a new access point is passed to AddAsync; an edited one came from the
            // repository's query and relies on the commit alone to save the mapped changes.
            if (command.Id == 0) await repository.AddAsync(accessPoint);
            await _unitOfWork.Commit(cancellationToken);
            // The message tells create from edit: Id 0 gives Access Point Saved and Id 7 gives
            // Access Point Updated.
            return await Result<int>.SuccessAsync(accessPoint.Id, command.Id == 0 ? "Access Point Saved" : "Access Point Updated");
        }
    }
}

namespace Application.Features.AccessPoints.Commands.Delete
{
    public class DeleteAccessPointCommand : IRequest<Result<int>>
    {
        public int Id { get; set; }
    }

    internal class DeleteAccessPointCommandHandler : IRequestHandler<DeleteAccessPointCommand, Result<int>>
    {
        private readonly IUnitOfWork<int> _unitOfWork;

        public DeleteAccessPointCommandHandler(IUnitOfWork<int> unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        public async Task<Result<int>> Handle(DeleteAccessPointCommand command, CancellationToken cancellationToken)
        {
            // The returned Id comes from the loaded entity, so it matches command.Id whenever the
            // access point is found.
            var accessPoint = await _unitOfWork.Repository<AccessPoint>().GetByIdAsync(command.Id);
            if (accessPoint == null) return await Result<int>.FailAsync("Access Point Not Found!");

            await _unitOfWork.Repository<AccessPoint>().DeleteAsync(accessPoint);
            await _unitOfWork.Commit(cancellationToken);
            return await Result<int>.SuccessAsync(accessPoint.Id, "Access Point Deleted");
        }
    }
}

/*
 * Manages host groups through MediatR requests: add-or-edit with owners, delete, a customer upload
 * from a file, and list and by-id queries that return owners and customers. Owners are set only
 * through the add-or-edit command. Customers are set only through the upload, which replaces the
 * group's customer list with the account numbers read from the file. Every handler works through
 * the unit of work's HostGroup repository. Write handlers commit once after changing the entity,
 * and a missing group gives a Host Group Not Found! failure with no commit.
 */
using Application.Interfaces.Repositories;
using AutoMapper;
using Domain.Entities.HostGroup;
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Shared.Wrapper;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Application.Features.HostGroups.Commands.AddEdit
{
    public class AddEditHostGroupCommand : IRequest<Result<int>>
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<HostGroupOwner> Owners { get; set; } = new();
    }

    internal class AddEditHostGroupCommandHandler : IRequestHandler<AddEditHostGroupCommand, Result<int>>
    {
        private readonly IUnitOfWork<int> _unitOfWork;
        private readonly IMapper _mapper;

        public AddEditHostGroupCommandHandler(IUnitOfWork<int> unitOfWork, IMapper mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        public async Task<Result<int>> Handle(AddEditHostGroupCommand command, CancellationToken cancellationToken)
        {
            var repository = _unitOfWork.Repository<HostGroup>();
            // Id 0 creates a group; any other Id loads the group with its owners, so the mapped
            // owner list is applied to the stored owner rows.
            var hostGroup = command.Id == 0 ? new HostGroup() : await repository.Entities
                .Include(x => x.Owners).FirstOrDefaultAsync(x => x.Id == command.Id, cancellationToken);
            if (hostGroup == null) return await Result<int>.FailAsync("Host Group Not Found!");

            _mapper.Map(command, hostGroup);
            // Only a new group goes to AddAsync; an edited one relies on the commit to store the
            // mapped changes. Both paths answer Host Group Saved.
            if (command.Id == 0) await repository.AddAsync(hostGroup);
            await _unitOfWork.Commit(cancellationToken);
            return await Result<int>.SuccessAsync(hostGroup.Id, "Host Group Saved");
        }
    }
}

namespace Application.Features.HostGroups.Commands.Delete
{
    public class DeleteHostGroupCommand : IRequest<Result<int>>
    {
        public int Id { get; set; }

        public DeleteHostGroupCommand(int id)
        {
            Id = id;
        }
    }

    internal class DeleteHostGroupCommandHandler : IRequestHandler<DeleteHostGroupCommand, Result<int>>
    {
        private readonly IUnitOfWork<int> _unitOfWork;

        public DeleteHostGroupCommandHandler(IUnitOfWork<int> unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        public async Task<Result<int>> Handle(DeleteHostGroupCommand command, CancellationToken cancellationToken)
        {
            // The group is looked up first, so a missing id returns a failure instead of calling
            // DeleteAsync; the success result carries the deleted group's id.
            var hostGroup = await _unitOfWork.Repository<HostGroup>().GetByIdAsync(command.Id);
            if (hostGroup == null) return await Result<int>.FailAsync("Host Group Not Found!");

            await _unitOfWork.Repository<HostGroup>().DeleteAsync(hostGroup);
            await _unitOfWork.Commit(cancellationToken);
            return await Result<int>.SuccessAsync(hostGroup.Id, "Host Group Deleted");
        }
    }
}

namespace Application.Features.HostGroups.Commands.UploadCustomers
{
    /// <summary>
    /// The file is plain text with one account number per line (a CSV's first column); blank lines are skipped.
    /// </summary>
    public class UploadHostGroupCustomersCommand : IRequest<Result<int>>
    {
        public int HostGroupId { get; set; }
        public IFormFile File { get; set; }
    }

    internal class UploadHostGroupCustomersCommandHandler : IRequestHandler<UploadHostGroupCustomersCommand, Result<int>>
    {
        private readonly IUnitOfWork<int> _unitOfWork;

        public UploadHostGroupCustomersCommandHandler(IUnitOfWork<int> unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        public async Task<Result<int>> Handle(UploadHostGroupCustomersCommand command, CancellationToken cancellationToken)
        {
            // Customers are loaded with the group, so the assignment below replaces the stored
            // list rather than an empty one.
            var hostGroup = await _unitOfWork.Repository<HostGroup>().Entities
                .Include(x => x.Customers).FirstOrDefaultAsync(x => x.Id == command.HostGroupId, cancellationToken);
            if (hostGroup == null) return await Result<int>.FailAsync("Host Group Not Found!");
            // The group check runs before the file check, so an unknown group with no file is
            // reported as a missing group.
            if (command.File == null) return await Result<int>.FailAsync("No file uploaded");

            // The reader wraps the upload stream and disposes it when the handler returns.
            using var reader = new StreamReader(command.File.OpenReadStream());
            var accountNumbers = new List<string>();
            string line;
            while ((line = await reader.ReadLineAsync(cancellationToken)) != null)
            {
                // Only the text before the first comma counts, trimmed: the line " A1 ,Smith"
                // yields A1, and a blank or whitespace-only line yields an empty string that is
                // skipped.
                var accountNumber = line.Split(',')[0].Trim();
                // A repeated account number keeps its first position, so the lines A1, B2, A1 give
                // the list A1, B2 and a count of 2.
                if (accountNumber != "" && !accountNumbers.Contains(accountNumber)) accountNumbers.Add(accountNumber);
            }

            // The new customer rows set only AccountNumber. The previous list is replaced, not
            // merged, so an empty file assigns an empty customer list.
            hostGroup.Customers = accountNumbers.Select(x => new HostGroupCustomer { AccountNumber = x }).ToList();
            await _unitOfWork.Commit(cancellationToken);
            // The result's data is the number of distinct account numbers read, not the number of
            // rows added or removed.
            return await Result<int>.SuccessAsync(accountNumbers.Count, $"{accountNumbers.Count} customers uploaded");
        }
    }
}

namespace Application.Features.HostGroups.Queries.GetAll
{
    public class GetAllHostGroupsQuery : IRequest<Result<List<GetAllHostGroupsQueryResponse>>>
    {
    }

    public class GetAllHostGroupsQueryResponse
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<HostGroupOwner> Owners { get; set; }
        public List<HostGroupCustomer> Customers { get; set; }
    }

    internal class GetAllHostGroupsQueryHandler : IRequestHandler<GetAllHostGroupsQuery, Result<List<GetAllHostGroupsQueryResponse>>>
    {
        private readonly IUnitOfWork<int> _unitOfWork;
        private readonly IMapper _mapper;

        public GetAllHostGroupsQueryHandler(IUnitOfWork<int> unitOfWork, IMapper mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        public async Task<Result<List<GetAllHostGroupsQueryResponse>>> Handle(GetAllHostGroupsQuery request, CancellationToken cancellationToken)
        {
            // Both link lists are loaded for every group, so the response carries full owner and
            // customer lists, with no filter or paging.
            var hostGroups = await _unitOfWork.Repository<HostGroup>().Entities
                .Include(x => x.Owners).Include(x => x.Customers).ToListAsync(cancellationToken);
            return await Result<List<GetAllHostGroupsQueryResponse>>.SuccessAsync(_mapper.Map<List<GetAllHostGroupsQueryResponse>>(hostGroups));
        }
    }
}

namespace Application.Features.HostGroups.Queries.GetById
{
    public class GetHostGroupByIdQuery : IRequest<Result<GetHostGroupByIdQueryResponse>>
    {
        public int Id { get; set; }

        public GetHostGroupByIdQuery(int id)
        {
            Id = id;
        }
    }

    public class GetHostGroupByIdQueryResponse
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<HostGroupOwner> Owners { get; set; }
        public List<HostGroupCustomer> Customers { get; set; }
    }

    internal class GetHostGroupByIdQueryHandler : IRequestHandler<GetHostGroupByIdQuery, Result<GetHostGroupByIdQueryResponse>>
    {
        private readonly IUnitOfWork<int> _unitOfWork;
        private readonly IMapper _mapper;

        public GetHostGroupByIdQueryHandler(IUnitOfWork<int> unitOfWork, IMapper mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        public async Task<Result<GetHostGroupByIdQueryResponse>> Handle(GetHostGroupByIdQuery query, CancellationToken cancellationToken)
        {
            // Loads the same links as the list query and fails when no group has the id.
            var hostGroup = await _unitOfWork.Repository<HostGroup>().Entities
                .Include(x => x.Owners).Include(x => x.Customers).FirstOrDefaultAsync(x => x.Id == query.Id, cancellationToken);
            if (hostGroup == null) return await Result<GetHostGroupByIdQueryResponse>.FailAsync("Host Group Not Found!");
            return await Result<GetHostGroupByIdQueryResponse>.SuccessAsync(_mapper.Map<GetHostGroupByIdQueryResponse>(hostGroup));
        }
    }
}

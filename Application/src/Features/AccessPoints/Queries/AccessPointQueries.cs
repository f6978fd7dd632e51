/*
 * Reads access points in four ways, each as a MediatR request with its own response shape and
 * handler: the full list, a filtered and sorted page, one access point with its group and card
 * tier links, and a CSV text export. The paged and export handlers both build an
 * AccessPointFilterSpecification from the search string and apply its Criteria only when it is not
 * null; with no criteria, every access point is returned. Results are wrapped in Result or
 * PaginatedResult, and lookups by id fail with a message when nothing matches.
 */
using Application.Interfaces.Repositories;
using Application.Specifications.AccessPoints;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Domain.Entities.AccessPoint;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Shared.Wrapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Application.Features.AccessPoints.Queries.GetAll
{
    public class GetAllAccessPointQuery : IRequest<Result<List<GetAllAccessPointQueryResponse>>>
    {
    }

    public class GetAllAccessPointQueryResponse
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public bool NotifyHosts { get; set; }
    }

    internal class GetAllAccessPointQueryHandler : IRequestHandler<GetAllAccessPointQuery, Result<List<GetAllAccessPointQueryResponse>>>
    {
        private readonly IUnitOfWork<int> _unitOfWork;
        private readonly IMapper _mapper;

        public GetAllAccessPointQueryHandler(IUnitOfWork<int> unitOfWork, IMapper mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        public async Task<Result<List<GetAllAccessPointQueryResponse>>> Handle(GetAllAccessPointQuery request, CancellationToken cancellationToken)
        {
            // GetAllAsync loads every access point, and the mapper turns the whole list into
            // response items; no filter or order is applied here.
            var accessPoints = await _unitOfWork.Repository<AccessPoint>().GetAllAsync();
            return await Result<List<GetAllAccessPointQueryResponse>>.SuccessAsync(_mapper.Map<List<GetAllAccessPointQueryResponse>>(accessPoints));
        }
    }
}

namespace Application.Features.AccessPoints.Queries.GetAllPaged
{
    public class GetAllPagedAccessPointQuery : IRequest<PaginatedResult<GetAllPagedAccessPointQueryResponse>>
    {
        public int PageNumber { get; set; }
        public int PageSize { get; set; }
        public string SearchString { get; set; }
        public string OrderBy { get; set; }

        public GetAllPagedAccessPointQuery(int pageNumber, int pageSize, string searchString, string orderBy)
        {
            PageNumber = pageNumber;
            PageSize = pageSize;
            SearchString = searchString;
            OrderBy = orderBy;
        }
    }

    public class GetAllPagedAccessPointQueryResponse
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public bool NotifyHosts { get; set; }
    }

    internal class GetAllPagedAccessPointQueryHandler : IRequestHandler<GetAllPagedAccessPointQuery, PaginatedResult<GetAllPagedAccessPointQueryResponse>>
    {
        private readonly IUnitOfWork<int> _unitOfWork;
        private readonly IMapper _mapper;

        public GetAllPagedAccessPointQueryHandler(IUnitOfWork<int> unitOfWork, IMapper mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        public async Task<PaginatedResult<GetAllPagedAccessPointQueryResponse>> Handle(GetAllPagedAccessPointQuery request, CancellationToken cancellationToken)
        {
            var specification = new AccessPointFilterSpecification(request.SearchString);
            var query = _unitOfWork.Repository<AccessPoint>().Entities;
            // Filtering happens before counting, so TotalCount is the number of matches, not the
            // number of all access points.
            if (specification.Criteria != null) query = query.Where(specification.Criteria);

            // OrderBy is "Property" or "Property desc"; without it the access points keep their id order.
            var order = (request.OrderBy ?? "Id").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // The sort column is read by name through EF.Property, so the first word must be a
            // mapped property of AccessPoint. Any second word other than desc, in any letter case,
            // sorts ascending: "Name DESC" sorts by Name descending, and "Code asc" sorts by Code
            // ascending.
            query = order.Length > 1 && order[1].Equals("desc", StringComparison.OrdinalIgnoreCase)
                ? query.OrderByDescending(x => EF.Property<object>(x, order[0]))
                : query.OrderBy(x => EF.Property<object>(x, order[0]));

            // A page number or page size below 1 is raised to 1, which keeps the Skip offset
            // non-negative and the page count division away from zero.
            var pageNumber = Math.Max(request.PageNumber, 1);
            var pageSize = Math.Max(request.PageSize, 1);
            var count = await query.CountAsync(cancellationToken);
            // Skip and Take run in the database, and ProjectTo selects only the response columns;
            // page 3 with size 10 skips 20 rows and takes up to 10.
            var items = await query.Skip((pageNumber - 1) * pageSize).Take(pageSize)
                .ProjectTo<GetAllPagedAccessPointQueryResponse>(_mapper.ConfigurationProvider).ToListAsync(cancellationToken);
            // TotalPages rounds up: 23 matches with page size 10 give 3 pages, and 0 matches give
            // 0 pages.
            return new PaginatedResult<GetAllPagedAccessPointQueryResponse>
            {
                Succeeded = true,
                Data = items,
                CurrentPage = pageNumber,
                PageSize = pageSize,
                TotalCount = count,
                TotalPages = (int)Math.Ceiling(count / (double)pageSize)
            };
        }
    }
}

namespace Application.Features.AccessPoints.Queries.GetById
{
    public class GetAccessPointByIdQuery : IRequest<Result<GetAccessPointByIdQueryResponse>>
    {
        public int Id { get; set; }
    }

    public class GetAccessPointByIdQueryResponse
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public bool NotifyHosts { get; set; }
        public List<AccessPointGroupAccess> GroupAccess { get; set; }
        public List<AccessPointCardTierAccess> CardTierAccess { get; set; }
    }

    internal class GetAccessPointByIdQueryHandler : IRequestHandler<GetAccessPointByIdQuery, Result<GetAccessPointByIdQueryResponse>>
    {
        private readonly IUnitOfWork<int> _unitOfWork;
        private readonly IMapper _mapper;

        public GetAccessPointByIdQueryHandler(IUnitOfWork<int> unitOfWork, IMapper mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        public async Task<Result<GetAccessPointByIdQueryResponse>> Handle(GetAccessPointByIdQuery query, CancellationToken cancellationToken)
        {
            // Both link lists are loaded with the access point so the response's GroupAccess and
            // CardTierAccess can be filled from them.
            var accessPoint = await _unitOfWork.Repository<AccessPoint>().Entities
                .Include(x => x.GroupAccess).Include(x => x.CardTierAccess)
                .FirstOrDefaultAsync(x => x.Id == query.Id, cancellationToken);
            if (accessPoint == null) return await Result<GetAccessPointByIdQueryResponse>.FailAsync("Access Point Not Found!");
            return await Result<GetAccessPointByIdQueryResponse>.SuccessAsync(_mapper.Map<GetAccessPointByIdQueryResponse>(accessPoint));
        }
    }
}

namespace Application.Features.AccessPoints.Queries.Export
{
    public class ExportAccessPointQuery : IRequest<Result<string>>
    {
        public string SearchString { get; set; }

        public ExportAccessPointQuery(string searchString = "")
        {
            SearchString = searchString;
        }
    }

    internal class ExportAccessPointQueryHandler : IRequestHandler<ExportAccessPointQuery, Result<string>>
    {
        private readonly IUnitOfWork<int> _unitOfWork;

        public ExportAccessPointQueryHandler(IUnitOfWork<int> unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        // The export is CSV text: a header row, then one row per access point that the search string matches.
        public async Task<Result<string>> Handle(ExportAccessPointQuery request, CancellationToken cancellationToken)
        {
            var specification = new AccessPointFilterSpecification(request.SearchString);
            var query = _unitOfWork.Repository<AccessPoint>().Entities;
            if (specification.Criteria != null) query = query.Where(specification.Criteria);
            // Matching rows are loaded in id order before formatting, so the Csv helper runs in
            // memory. Text fields are quoted, Id and NotifyHosts are written bare, and CreatedOn
            // uses the sortable pattern yyyy-MM-ddTHH:mm:ss.
            var rows = (await query.OrderBy(x => x.Id).ToListAsync(cancellationToken))
                .Select(x => string.Join(",", x.Id, Csv(x.Name), Csv(x.Code), x.NotifyHosts, Csv(x.CreatedBy), x.CreatedOn.ToString("s")));
            // The header goes in front of the rows and lines are joined with a single newline, so
            // a search with no matches gives just the header line.
            return await Result<string>.SuccessAsync(string.Join("\n", rows.Prepend("Id,Name,Code,NotifyHosts,CreatedBy,CreatedOn")));
        }

        /// <summary>
        /// Wraps a value in double quotes and doubles any quote inside it, so commas and quotes
        /// stay within one field, and null becomes an empty quoted field. For example, Gate "A"
        /// becomes "Gate ""A""".
        /// </summary>
        private static string Csv(string value) => "\"" + (value ?? "").Replace("\"", "\"\"") + "\"";
    }
}

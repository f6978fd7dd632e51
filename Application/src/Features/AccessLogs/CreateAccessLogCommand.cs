/*
 * Records one card access attempt. The command carries the attempt's fields, and the handler maps
 * it onto a new AccessLog with AutoMapper. The handler then adds the log through the unit of
 * work's repository, commits, and returns the new record's id with a saved message.
 */
using Application.Interfaces.Repositories;
using AutoMapper;
using Domain.Entities.AccessPoint;
using MediatR;
using Shared.Wrapper;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Application.Features.AccessLogs.Commands.Create
{
    public class CreateAccessLogCommand : IRequest<Result<int>>
    {
        public string CardNumber { get; set; }
        public string ResultDescription { get; set; }
        public bool AccessGranted { get; set; }
        public string CardTier { get; set; }
        public string CustomerFullName { get; set; }
        public string AccountNumber { get; set; }
        public string AccessPointCode { get; set; }
        public DateTime TxDateTime { get; set; }
    }

    internal class CreateAccessLogCommandHandler : IRequestHandler<CreateAccessLogCommand, Result<int>>
    {
        private readonly IUnitOfWork<int> _unitOfWork;
        private readonly IMapper _mapper;

        public CreateAccessLogCommandHandler(IUnitOfWork<int> unitOfWork, IMapper mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        public async Task<Result<int>> Handle(CreateAccessLogCommand command, CancellationToken cancellationToken)
        {
            // The entity returned by AddAsync is kept so that its Id can be read after the commit;
            // the command has no Id field of its own.
            var accessLog = await _unitOfWork.Repository<AccessLog>().AddAsync(_mapper.Map<AccessLog>(command));
            await _unitOfWork.Commit(cancellationToken);
            return await Result<int>.SuccessAsync(accessLog.Id, "Access Log Saved");
        }
    }
}

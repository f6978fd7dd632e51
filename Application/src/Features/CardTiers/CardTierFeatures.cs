/*
 * Manages card tiers through four MediatR requests: an add-or-edit command, a delete command, a
 * list query and a by-id query. Each handler uses the CardTier repository from the unit of work.
 * Write handlers commit after changing the entity and return its id in a Result. The edit, delete
 * and by-id paths fail with Card Tier Not Found! when no tier has the given id, and nothing is
 * committed then.
 */
using Application.Interfaces.Repositories;
using AutoMapper;
using Domain.Entities.CardTier;
using MediatR;
using Shared.Wrapper;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Application.Features.CardTiers.Commands.AddEdit
{
    public class AddEditCardTierCommand : IRequest<Result<int>>
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    internal class AddEditCardTierCommandHandler : IRequestHandler<AddEditCardTierCommand, Result<int>>
    {
        private readonly IUnitOfWork<int> _unitOfWork;
        private readonly IMapper _mapper;

        public AddEditCardTierCommandHandler(IUnitOfWork<int> unitOfWork, IMapper mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        public async Task<Result<int>> Handle(AddEditCardTierCommand command, CancellationToken cancellationToken)
        {
            var repository = _unitOfWork.Repository<CardTier>();
            // An Id of 0 builds a new tier; any other value, negative included, must match a
            // stored tier loaded by GetByIdAsync.
            var cardTier = command.Id == 0 ? new CardTier() : await repository.GetByIdAsync(command.Id);
            if (cardTier == null) return await Result<int>.FailAsync("Card Tier Not Found!");

            // The command's fields are copied onto the tier whether it is new or loaded. Only a
            // new tier is then handed to AddAsync, while an edited one relies on the commit to
            // store the change.
            _mapper.Map(command, cardTier);
            if (command.Id == 0) await repository.AddAsync(cardTier);
            await _unitOfWork.Commit(cancellationToken);
            // Create and edit return the same message, and the id is read from the tier after the
            // commit.
            return await Result<int>.SuccessAsync(cardTier.Id, "Card Tier Saved");
        }
    }
}

namespace Application.Features.CardTiers.Commands.Delete
{
    public class DeleteCardTierCommand : IRequest<Result<int>>
    {
        public int Id { get; set; }

        public DeleteCardTierCommand(int id)
        {
            Id = id;
        }
    }

    internal class DeleteCardTierCommandHandler : IRequestHandler<DeleteCardTierCommand, Result<int>>
    {
        private readonly IUnitOfWork<int> _unitOfWork;

        public DeleteCardTierCommandHandler(IUnitOfWork<int> unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        public async Task<Result<int>> Handle(DeleteCardTierCommand command, CancellationToken cancellationToken)
        {
            // The tier is fetched first, so a missing id gives a failure result instead of a
            // delete call; the returned id is the deleted tier's.
            var cardTier = await _unitOfWork.Repository<CardTier>().GetByIdAsync(command.Id);
            if (cardTier == null) return await Result<int>.FailAsync("Card Tier Not Found!");

            await _unitOfWork.Repository<CardTier>().DeleteAsync(cardTier);
            await _unitOfWork.Commit(cancellationToken);
            return await Result<int>.SuccessAsync(cardTier.Id, "Card Tier Deleted");
        }
    }
}

namespace Application.Features.CardTiers.Queries.GetAll
{
    /// <summary>
    /// The request carries no fields, so every call returns the whole list.
    /// </summary>
    public class GetAllCardTiersQuery : IRequest<Result<List<GetAllCardTiersQueryResponse>>>
    {
    }

    public class GetAllCardTiersQueryResponse
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    internal class GetAllCardTiersQueryHandler : IRequestHandler<GetAllCardTiersQuery, Result<List<GetAllCardTiersQueryResponse>>>
    {
        private readonly IUnitOfWork<int> _unitOfWork;
        private readonly IMapper _mapper;

        public GetAllCardTiersQueryHandler(IUnitOfWork<int> unitOfWork, IMapper mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        public async Task<Result<List<GetAllCardTiersQueryResponse>>> Handle(GetAllCardTiersQuery request, CancellationToken cancellationToken)
        {
            // Every stored tier is loaded and mapped to Id and Name pairs, with no filter, order
            // or paging.
            var cardTiers = await _unitOfWork.Repository<CardTier>().GetAllAsync();
            return await Result<List<GetAllCardTiersQueryResponse>>.SuccessAsync(_mapper.Map<List<GetAllCardTiersQueryResponse>>(cardTiers));
        }
    }
}

namespace Application.Features.CardTiers.Queries.GetById
{
    public class GetCardTierByIdQuery : IRequest<Result<GetCardTierByIdQueryResponse>>
    {
        public int Id { get; set; }

        public GetCardTierByIdQuery(int id)
        {
            Id = id;
        }
    }

    public class GetCardTierByIdQueryResponse
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    internal class GetCardTierByIdQueryHandler : IRequestHandler<GetCardTierByIdQuery, Result<GetCardTierByIdQueryResponse>>
    {
        private readonly IUnitOfWork<int> _unitOfWork;
        private readonly IMapper _mapper;

        public GetCardTierByIdQueryHandler(IUnitOfWork<int> unitOfWork, IMapper mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        public async Task<Result<GetCardTierByIdQueryResponse>> Handle(GetCardTierByIdQuery query, CancellationToken cancellationToken)
        {
            // A plain lookup by id with no includes is enough here, because a tier holds only its
            // name.
            var cardTier = await _unitOfWork.Repository<CardTier>().GetByIdAsync(query.Id);
            if (cardTier == null) return await Result<GetCardTierByIdQueryResponse>.FailAsync("Card Tier Not Found!");
            return await Result<GetCardTierByIdQueryResponse>.SuccessAsync(_mapper.Map<GetCardTierByIdQueryResponse>(cardTier));
        }
    }
}

/*
 * Registers two-way AutoMapper maps between the CardTier entity and its add-edit command, get-all
 * response and by-id response, using ReverseMap on each pair.
 */
using AutoMapper;
using Application.Features.CardTiers.Commands.AddEdit;
using Application.Features.CardTiers.Queries.GetAll;
using Application.Features.CardTiers.Queries.GetById;
using Domain.Entities.CardTier;

namespace Application.Mappings
{
    public class CardTierProfile : Profile
    {
        public CardTierProfile()
        {
            CreateMap<AddEditCardTierCommand, CardTier>().ReverseMap();
            CreateMap<GetAllCardTiersQueryResponse, CardTier>().ReverseMap();
            CreateMap<GetCardTierByIdQueryResponse, CardTier>().ReverseMap();
        }
    }
}

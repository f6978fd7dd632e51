/*
 * Registers two-way AutoMapper maps between the NotificationUsers entity,
 * AddNotificationUserCommand and GetAllNotificationUsersQueryResponse, so commands become entities
 * and entities become query responses.
 */
using AutoMapper;
using Application.Features.NotificationUsers.Commands.AddNotificationUser;
using Application.Features.NotificationUsers.Queries;
using Domain.Entities.Notification;

namespace Application.Mappings
{
    public class NotificationUsersProfile : Profile
    {
        public NotificationUsersProfile()
        {
            CreateMap<NotificationUsers, AddNotificationUserCommand>().ReverseMap();
            CreateMap<NotificationUsers, GetAllNotificationUsersQueryResponse>().ReverseMap();
        }
    }
}

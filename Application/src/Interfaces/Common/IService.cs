namespace Application.Interfaces.Common
{
    public interface IService
    {
    }
}

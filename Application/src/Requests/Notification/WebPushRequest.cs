/*
 * Declares an internal type with only an empty constructor and no data.
 */
namespace Application.Requests.Notification
{
    class WebPushRequest
    {
        public WebPushRequest()
        {

        }
    }
}

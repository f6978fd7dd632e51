/*
 * Holds five integer counts: bulletins, inbox messages, news, surveys and visits.
 */
namespace Application.Responses.Identity
{
    public class UserTargetResponse
    {
        public int BulletinCount { get; set; }
        public int InboxMessageCount { get; set; }
        public int NewsCount { get; set; }
        public int SurveyCount { get; set; }
        public int VisitCount { get; set; }
    }
}

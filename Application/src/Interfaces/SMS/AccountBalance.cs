/*
 * Carries an account balance amount and the currency it is stated in.
 */
namespace Application.Interfaces.SMS
{
    public class AccountBalance
    {
        public double balance { get; set; }
        public string currency { get; set; }
    }
}

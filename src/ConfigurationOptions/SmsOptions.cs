/*
 * Carries SMS configuration values, with a nested Twilio section holding credentials, a messaging
 * service id and an on/off flag.
 */
namespace Weltetor.Wildcat.Utils.ConfigurationOptions
{
    public class SmsOptions
    {
        public TwilioOptions Twilio { get; set; }

        /// <summary>
        /// A missing Twilio section counts as disabled instead of throwing.
        /// </summary>
        public bool IsEnabled() => Twilio != null && Twilio.IsEnabled;

        public class TwilioOptions
        {
            public string AccountSid { get; set; }
            public string MessagingServiceSid { get; set; }
            public string Token { get; set; }
            public bool IsEnabled { get; set; }
        }
    }
}

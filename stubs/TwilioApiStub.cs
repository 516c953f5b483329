// A stand-in for Twilio's REST API server: answers the Messages create request in-process, as the server would.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Twilio.Http;

namespace Weltetor.Wildcat.Utils.Stubs
{
    public class TwilioApiStub : HttpClient
    {
        private readonly string _accountSid;
        private readonly string _token;

        public TwilioApiStub(string accountSid, string token)
        {
            _accountSid = accountSid;
            _token = token;
        }

        public List<Dictionary<string, object>> Messages { get; } = new List<Dictionary<string, object>>();

        /// <summary>
        /// Every request is treated as a Messages create, whatever its URL or method, unlike the
        /// real API, which routes by path.
        /// </summary>
        public override Response MakeRequest(Request request)
        {
            if (request.Username != _accountSid || request.Password != _token)
            {
                return Error(HttpStatusCode.Unauthorized, 20003, "Authenticate");
            }

            string to = Field(request, "To");
            if (!Regex.IsMatch(to ?? "", @"^\+[1-9][0-9]{0,14}$"))
            {
                return Error(HttpStatusCode.BadRequest, 21211, $"Invalid 'To' Phone Number: {to}");
            }

            // The reply holds only these four fields, unlike Twilio's, which also carries a sid
            // and status.
            var message = new Dictionary<string, object>
            {
                ["to"] = to,
                ["body"] = Field(request, "Body"),
                ["from"] = Field(request, "From"),
                ["messaging_service_sid"] = Field(request, "MessagingServiceSid")
            };
            Messages.Add(message);
            return new Response(HttpStatusCode.Created, JsonConvert.SerializeObject(message));
        }

        public override Task<Response> MakeRequestAsync(Request request) => Task.FromResult(MakeRequest(request));

        private static string Field(Request request, string name) =>
            request.PostParams.FirstOrDefault(p => p.Key == name).Value;

        private static Response Error(HttpStatusCode status, int code, string message) =>
            new Response(status, JsonConvert.SerializeObject(new
            {
                code,
                message,
                more_info = $"https://www.twilio.com/docs/errors/{code}",
                status = (int)status
            }));
    }
}

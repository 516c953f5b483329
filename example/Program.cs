/*
 * Runs two demos driven by the command line. It prints whether the integer point (args[0],
 * args[1]) lies in a 10-by-10 square. It then sends the text args[3] to the number args[2], with
 * sender name Wildcat, and prints whether the send succeeded. Before sending, the global Twilio
 * client is pointed at an in-process stub, so the request never leaves the process.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using Serilog;
using Twilio;
using Twilio.Clients;
using Weltetor.Wildcat.Domain.Abstractions.ValueObjects;
using Weltetor.Wildcat.Utils.ConfigurationOptions;
using Weltetor.Wildcat.Utils.Services.Sms;
using Weltetor.Wildcat.Utils.Stubs;

namespace Weltetor.Wildcat.Utils.Example
{
    public static class Program
    {
        private const string AccountSid = "AC1";
        private const string Token = "token";

        public static async Task Main(string[] args)
        {
            Point[] square = { new Point(0, 0), new Point(10, 0), new Point(10, 10), new Point(0, 10) };
            Console.WriteLine(GeoLocationService.IsPointInsideRegion(square, new Point(int.Parse(args[0]), int.Parse(args[1]))));

            var smsOptions = Options.Create(new SmsOptions
            {
                Twilio = new SmsOptions.TwilioOptions
                {
                    AccountSid = AccountSid,
                    Token = Token,
                    MessagingServiceSid = "MG1",
                    IsEnabled = true
                }
            });
            ILogger logger = new LoggerConfiguration().MinimumLevel.Verbose().WriteTo.Console().CreateLogger();
            ISmsService smsService = new TwilioSmsService(smsOptions, logger);
            // The stub is given the same SID and token as the client, so its credential check
            // passes.
            TwilioClient.SetRestClient(new TwilioRestClient(AccountSid, Token, httpClient: new TwilioApiStub(AccountSid, Token)));

            Console.WriteLine(await smsService.SendAsync(new TelephoneNumber(args[2]), args[3], "Wildcat"));
        }
    }
}

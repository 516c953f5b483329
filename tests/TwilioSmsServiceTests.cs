/*
 * Tests TwilioSmsService against an in-process Twilio stub. The class is its own Serilog sink, so
 * each test can assert on the levels of the logged events. HookStub installs a fresh stub as the
 * global TwilioClient's transport, and CreateOptions builds the settings under test.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Twilio;
using Twilio.Clients;
using Weltetor.Wildcat.Domain.Abstractions.ValueObjects;
using Weltetor.Wildcat.Utils.ConfigurationOptions;
using Weltetor.Wildcat.Utils.Services.Sms;
using Weltetor.Wildcat.Utils.Stubs;
using Xunit;

namespace Weltetor.Wildcat.Utils.Tests
{
    public class TwilioSmsServiceTests : ILogEventSink
    {
        private const string AccountSid = "AC1";
        private const string Token = "token";
        private static readonly TelephoneNumber Phone = new TelephoneNumber("+34600111222");

        private readonly List<LogEvent> _events = new List<LogEvent>();
        private readonly ILogger _logger;

        public TwilioSmsServiceTests()
        {
            // Writing to this instance at Verbose means every event the service logs, Debug
            // included, lands in _events.
            _logger = new LoggerConfiguration().MinimumLevel.Verbose().WriteTo.Sink(this).CreateLogger();
        }

        void ILogEventSink.Emit(LogEvent logEvent) => _events.Add(logEvent);

        // The settings are checked only until the first TwilioClient.Init: all enabled cases go here
        [Fact]
        public async Task SendAsync_Enabled()
        {
            // A null token is rejected by the constructor itself.
            Assert.Throws<ArgumentException>(() => new TwilioSmsService(CreateOptions(null, "MG1", true), _logger));

            ISmsService service = new TwilioSmsService(CreateOptions(Token, "MG1", true), _logger);
            var stub = HookStub(Token);
            Assert.True(await service.SendAsync(Phone, "Hola", "Wildcat"));
            var message = Assert.Single(stub.Messages);
            Assert.Equal(("+34600111222", "Hola", "Wildcat", "MG1"),
                (message["to"], message["body"], message["from"], message["messaging_service_sid"]));

            // "600" lacks the leading + that the stub's To check requires, so the stub answers 400
            // and the service returns false with a Warning.
            Assert.False(await service.SendAsync(new TelephoneNumber("600"), "Hola", "Wildcat"));
            Assert.Equal(LogEventLevel.Warning, _events[^1].Level);

            // The client now sends "wrong" as its password, so the stub answers 401 and the
            // service logs an Error.
            HookStub("wrong");
            Assert.False(await service.SendAsync(Phone, "Hola", "Wildcat"));
            Assert.Equal(LogEventLevel.Error, _events[^1].Level);

            // An empty messaging service SID passes the constructor but makes SendAsync throw.
            service = new TwilioSmsService(CreateOptions(Token, "", true), _logger);
            await Assert.ThrowsAsync<ArgumentException>(() => service.SendAsync(Phone, "Hola", "Wildcat"));
        }

        [Fact]
        public async Task SendAsync_Disabled()
        {
            ISmsService service = new TwilioSmsService(CreateOptions(Token, "MG1", false), _logger);
            var stub = HookStub(Token);

            Assert.False(await service.SendAsync(Phone, "Hola", "Wildcat"));
            // Exactly one event is logged, at Debug; with stub.Messages empty below, this shows
            // that no message was created.
            Assert.Equal(LogEventLevel.Debug, Assert.Single(_events).Level);
            Assert.StartsWith("Twilio is disabled", _events[0].MessageTemplate.Text);
            // Default SmsOptions, with no Twilio section set, also give false rather than an
            // exception.
            Assert.False(await new TwilioSmsService(Options.Create(new SmsOptions()), _logger).SendAsync(Phone, "Hola", "Wildcat"));
            Assert.Empty(stub.Messages);
        }

        [Fact]
        public void IsEnabled()
        {
            Assert.False(new SmsOptions().IsEnabled());
            Assert.False(CreateOptions(Token, "MG1", false).Value.IsEnabled());
            Assert.True(CreateOptions(Token, "MG1", true).Value.IsEnabled());
        }

        private static TwilioApiStub HookStub(string token)
        {
            // The stub always expects Token, while the token argument only sets what the client
            // sends, so HookStub("wrong") yields Unauthorized replies.
            var stub = new TwilioApiStub(AccountSid, Token);
            TwilioClient.SetRestClient(new TwilioRestClient(AccountSid, token, httpClient: stub));
            return stub;
        }

        private static IOptions<SmsOptions> CreateOptions(string token, string messagingServiceSid, bool isEnabled) =>
            Options.Create(new SmsOptions
            {
                Twilio = new SmsOptions.TwilioOptions
                {
                    AccountSid = AccountSid,
                    Token = token,
                    MessagingServiceSid = messagingServiceSid,
                    IsEnabled = isEnabled
                }
            });
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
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
    public class TwilioSmsServiceTests
    {
        private const string AccountSid = "AC00000000000000000000000000000001";
        private const string Token = "test-token";
        private static readonly TelephoneNumber Phone = new TelephoneNumber("+34600111222");

        private readonly EventSink _sink = new EventSink();
        private readonly ILogger _logger;

        public TwilioSmsServiceTests()
        {
            _logger = new LoggerConfiguration().MinimumLevel.Verbose().WriteTo.Sink(_sink).CreateLogger();
        }

        // TwilioSmsService checks the account settings only until its first TwilioClient.Init in the process,
        // so every case with SMS enabled runs here, in this order.
        [Fact]
        public async Task SendAsync_Enabled()
        {
            Assert.Throws<ArgumentException>(() => new TwilioSmsService(CreateOptions(null, "MG1", true), _logger));

            ISmsService service = new TwilioSmsService(CreateOptions(Token, "MG1", true), _logger);
            var stub = new TwilioApiStub(AccountSid, Token);
            TwilioClient.SetRestClient(new TwilioRestClient(AccountSid, Token, httpClient: stub));

            Assert.True(await service.SendAsync(Phone, "Hola", "Wildcat"));
            var message = Assert.Single(stub.Messages);
            Assert.Equal(("+34600111222", "Hola", "Wildcat", "MG1"),
                (message["to"], message["body"], message["from"], message["messaging_service_sid"]));

            Assert.False(await service.SendAsync(new TelephoneNumber("600"), "Hola", "Wildcat"));
            Assert.Equal(LogEventLevel.Warning, _sink.Events.Last().Level);

            TwilioClient.SetRestClient(new TwilioRestClient(AccountSid, "wrong", httpClient: stub));
            Assert.False(await service.SendAsync(Phone, "Hola", "Wildcat"));
            Assert.Equal(LogEventLevel.Error, _sink.Events.Last().Level);
            Assert.Single(stub.Messages);

            ISmsService withoutServiceSid = new TwilioSmsService(CreateOptions(Token, "", true), _logger);
            await Assert.ThrowsAsync<ArgumentException>(() => withoutServiceSid.SendAsync(Phone, "Hola", "Wildcat"));
        }

        [Fact]
        public async Task SendAsync_Disabled()
        {
            ISmsService service = new TwilioSmsService(CreateOptions(Token, "MG1", false), _logger);
            var stub = new TwilioApiStub(AccountSid, Token);
            TwilioClient.SetRestClient(new TwilioRestClient(AccountSid, Token, httpClient: stub));

            Assert.False(await service.SendAsync(Phone, "Hola", "Wildcat"));
            var logEvent = Assert.Single(_sink.Events);
            Assert.Equal(LogEventLevel.Debug, logEvent.Level);
            Assert.StartsWith("Twilio is disabled", logEvent.MessageTemplate.Text);
            Assert.Empty(stub.Messages);
        }

        [Fact]
        public void IsEnabled()
        {
            Assert.False(new SmsOptions().IsEnabled());
            Assert.False(CreateOptions(Token, "MG1", false).Value.IsEnabled());
            Assert.True(CreateOptions(Token, "MG1", true).Value.IsEnabled());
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

        private class EventSink : ILogEventSink
        {
            public List<LogEvent> Events { get; } = new List<LogEvent>();

            public void Emit(LogEvent logEvent) => Events.Add(logEvent);
        }
    }
}

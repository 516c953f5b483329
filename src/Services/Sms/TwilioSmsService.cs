/*
 * Sends SMS through Twilio's REST API when the Twilio options are enabled; when they are disabled,
 * SendAsync returns false and may log the message body at debug level. The constructor initialises
 * the static Twilio client once per process, guarded by a flag that all instances share. A send
 * returns true only when Twilio reports no error code, and API exceptions are logged and turned
 * into false.
 */
using System;
using System.Threading.Tasks;
using Weltetor.Wildcat.Domain.Abstractions.ValueObjects;
using Weltetor.Wildcat.Utils.ConfigurationOptions;
using Microsoft.Extensions.Options;
using Serilog;
using Serilog.Events;
using Twilio;
using Twilio.Exceptions;
using Twilio.Rest.Api.V2010.Account;
using Twilio.Types;

namespace Weltetor.Wildcat.Utils.Services.Sms
{
    public class TwilioSmsService : ISmsService
    {
        /// <summary>
        /// This flag is static, so every instance shares it; once it is set, later constructions
        /// skip client initialisation even if their credentials differ.
        /// </summary>
        private static bool _init;
        private readonly SmsOptions.TwilioOptions _twilioOptions;
        private readonly ILogger _logger;

        public TwilioSmsService(IOptions<SmsOptions> smsOptions, ILogger logger)
        {
            _logger = logger;
            // Missing options or a missing Twilio section fall back to an empty, disabled options
            // object, so the service can still be built.
            _twilioOptions = smsOptions?.Value?.Twilio ?? new SmsOptions.TwilioOptions();
            if(!_init && _twilioOptions.IsEnabled)
            {
                // This is checked only when Twilio is enabled and the client is not yet
                // initialised; an empty account id or token then fails construction.
                if (string.IsNullOrEmpty(_twilioOptions?.AccountSid) || string.IsNullOrEmpty(_twilioOptions?.Token))
                {
                    throw new ArgumentException("Twilio account settings not configured.");
                }

                TwilioClient.Init(_twilioOptions.AccountSid, _twilioOptions.Token);
                _init = true;
            }
        }
        
        public async Task<bool> SendAsync(TelephoneNumber telephoneNumber, string messageBody, string senderName)
        {
            // The request is built before the enabled check so that the disabled path can log its
            // body too.
            var options = new CreateMessageOptions(
                new PhoneNumber($"{telephoneNumber}"))
            {
                Body = messageBody,
                MessagingServiceSid = _twilioOptions.MessagingServiceSid,
                From = new PhoneNumber(senderName)
            };

            if(_twilioOptions.IsEnabled)
            {
                // This is checked on every enabled send, so a missing service id throws at send
                // time instead of producing a false result.
                if (string.IsNullOrEmpty(_twilioOptions?.MessagingServiceSid))
                {
                    throw new ArgumentException("Twilio message service sid not configured.");
                }

                try
                {
                    var message = await MessageResource.CreateAsync(options);
                    if (_logger != null)
                    {
                        if (_logger.IsEnabled(LogEventLevel.Verbose))
                        {
                            _logger.Verbose("Twilio message request: {@TwilioRequest} Response: {@TwilioResponse}",
                                new
                                {
                                    options.Body
                                }, new
                                {
                                    message.Body
                                });
                        }

                        if (message.ErrorCode != null)
                        {
                            _logger.Warning(
                                "Twilio failed to send message: {@TwilioRequest} Error: ({Code}) {Error}",
                                new
                                {
                                    options.Body
                                },
                                message.ErrorCode.Value,
                                message.ErrorMessage);
                        }
                    }
                    // Success means Twilio returned no error code; the same result is returned
                    // when no logger was supplied.
                    return message.ErrorCode == null;
                }
                catch (ApiException exception)
                {
                    if (_logger != null)
                    {
                        // A 400 status is logged as a warning and any other status as an error;
                        // either way the method falls through to return false.
                        LogEventLevel level = exception.Status == 400
                            ? LogEventLevel.Warning
                            : LogEventLevel.Error;
                        _logger.Write(level, exception, "Twilio api exception: {@TwilioApiException}", new
                        {
                            exception.MoreInfo,
                            exception.Status,
                            exception.Code
                        });
                    }
                }

                return false;
            }

            if (_logger.IsEnabled(LogEventLevel.Debug))
            {
                _logger.Debug("Twilio is disabled, would have sent request: {@TwilioRequest}",
                    new {options.Body});
            }
            return false;
        }
    }
}

/*
 * Defines an asynchronous SMS send to a domain phone number that returns whether the send
 * succeeded.
 */
using System.Threading.Tasks;
using Weltetor.Wildcat.Domain.Abstractions.ValueObjects;

namespace Weltetor.Wildcat.Utils.Services.Sms
{
    public interface ISmsService
    {
        Task<bool> SendAsync(TelephoneNumber telephoneNumber, string messageBody, string senderName);
    }
}

/*
 * Wraps a phone number string unchecked; ToString returns it unchanged, even null.
 */
namespace Weltetor.Wildcat.Domain.Abstractions.ValueObjects
{
    public class TelephoneNumber
    {
        private readonly string _value;

        public TelephoneNumber(string value)
        {
            _value = value;
        }

        public override string ToString() => _value;
    }
}

// Stand-in for UniRx's WWWErrorException: a failed WWW call's error.
using System;

namespace UniRx
{
    public class WWWErrorException : Exception
    {
        public string RawErrorMessage { get; private set; }

        public WWWErrorException(string rawErrorMessage) : base(rawErrorMessage)
        {
            RawErrorMessage = rawErrorMessage;
        }
    }
}

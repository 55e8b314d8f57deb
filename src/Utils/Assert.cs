/*
 * Throws AssertionException with the given message when the predicate returns false. The predicate
 * is evaluated once, during the call.
 */
using System;

namespace Utils
{
    public static class Assert
    {
        public static void Condition(Func<bool> predicate, string assertionMessage)
        {
            if (!predicate())
            {
                throw new AssertionException(assertionMessage);
            }
        }
    }

    public class AssertionException : Exception
    {
        public AssertionException(string message) : base(message)
        {
        }
    }
}

/*
 * Derives from UnauthorizedAccessException so this case can be caught apart from other access
 * denials, with an optional message.
 */
using System;

namespace RallaLix.Model
{
    public class MutexUnauthorizedAccessException:System.UnauthorizedAccessException
    {
        public MutexUnauthorizedAccessException()
            : base()
        { }
        public MutexUnauthorizedAccessException(String message)
            : base(message)
        {
        }
    }
}

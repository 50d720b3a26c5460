/*
 * Exception for a broken business rule, which callers catch to report a rejected operation.
 */
using System;

namespace IPoint.Commons.Exceptions
{
    public class BusinessException : Exception
    {
        public BusinessException(string message)
            : base(message)
        {
        }
    }
}

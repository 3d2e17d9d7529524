using System;

namespace Prinonor.EntityModel
{
    /// <summary>
    /// Raised when a write would store a value twice in a field that must be unique.
    /// </summary>
    public class UniqueConstraintViolationException : Exception
    {
    }
}

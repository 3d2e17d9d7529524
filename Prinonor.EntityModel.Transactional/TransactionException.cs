/*
 * Base exception type for transaction errors, carrying only a message.
 */
using System;

namespace Prinonor.EntityModel.Transactional
{
    public class TransactionException : Exception
    {
        public TransactionException(string message) :
            base(message)
        {
        }
    }
}

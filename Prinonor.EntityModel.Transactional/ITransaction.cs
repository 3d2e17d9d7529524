/*
 * A unit of work ended by Commit, Rollback or disposal.
 */
using System;

namespace Prinonor.EntityModel.Transactional
{
    public interface ITransaction : IDisposable
    {
        void Commit();
        void Rollback();
    }
}

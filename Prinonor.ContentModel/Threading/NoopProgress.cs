/*
 * Shared sink that drops every report, used when no progress is given; TaskListVisitor detects it
 * to skip progress work.
 */
using System;
using Prinonor.ContentModel.Progress;

namespace Prinonor.ContentModel.Threading
{
    internal class NoopProgress : IProgress<ProgressState>
    {
        private static readonly NoopProgress Instance = new NoopProgress();
        public void Report(ProgressState value) { }
        public static IProgress<ProgressState> Get => Instance;
    }
}

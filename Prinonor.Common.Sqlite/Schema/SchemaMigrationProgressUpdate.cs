using System;

namespace Prinonor.Common.Sqlite.Schema
{
    /// <summary>
    /// Object describing a progress update about a running schema migration
    /// </summary>
    public class SchemaMigrationProgressUpdate
    {
        private int _totalStepsCount;
        private int _completedStepsCount;

        /// <summary>
        /// Total number of step in the operation
        /// </summary>
        public int TotalStepsCount => _totalStepsCount;

        /// <summary>
        /// Total number of step completed by now
        /// </summary>
        /// <exception cref="ArgumentException">Setting this number with a value less than zero or
        /// greater than the total number of steps will throw an exception</exception>
        public int CompletedStepsCount {
            get { return this._completedStepsCount; }
            set {
                // The valid range is 0 to TotalStepsCount inclusive. With a negative total even 0
                // is rejected.
                if (value < 0 || value > this.TotalStepsCount)
                    throw new ArgumentException();
                this._completedStepsCount = value;
            }
        }

        /// <param name="totalStepsCount">Total number of steps in the ongoing migration</param>
        /// <param name="completedStepsCount">Number of steps completed until this update</param>
        public SchemaMigrationProgressUpdate(int totalStepsCount, int completedStepsCount = 0) {
            this._totalStepsCount = totalStepsCount;
            // This goes through the setter, so the initial count is range-checked against the
            // total assigned just above.
            this.CompletedStepsCount = completedStepsCount;
        }

        /// <summary>
        /// Fluent version of incrementing the <see cref="CompletedStepsCount"/>.
        /// The <see cref="CompletedStepsCount"/> is incremented by one only.
        /// </summary>
        /// <returns>Modified instance of this progress object</returns>
        public SchemaMigrationProgressUpdate CompleteStep() {
            // Calling this once more than TotalStepsCount times throws ArgumentException.
            this.CompletedStepsCount++;
            return this;
        }
    }
}

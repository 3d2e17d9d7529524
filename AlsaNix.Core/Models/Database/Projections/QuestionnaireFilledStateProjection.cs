namespace AlsaNix.Core.Models.Database.Projections
{
    /// <summary>
    /// Projection of a simple query to retrieve the Flags locked, editing and existing from a table in the database.
    /// </summary>
    public class QuestionnaireFilledStateProjection
    {
        /// <summary>
        /// Each flag maps to the column of the same name in the query result.
        /// </summary>
        public bool Editing { get; set; }
        public bool Existing { get; set; }
        public bool Locked { get; set; }
    }
}

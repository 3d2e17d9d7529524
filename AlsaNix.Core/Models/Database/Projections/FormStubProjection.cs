/*
 * Form id with an optional contact person id that is null when none is set.
 */
namespace AlsaNix.Core.Models.Database.Projections
{
    public class FormStubProjection
    {
        public int Id { get; set; }
        public int? ContactPersonId { get; set; }
    }
}

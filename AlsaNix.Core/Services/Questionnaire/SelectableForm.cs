/*
 * Plain data holder for a form offered for selection: its type's id, name, abbreviation and
 * numeric type, its position and its state.
 */
using AlsaNix.Core.Models.Database.Projections;

namespace AlsaNix.Core.Services.Questionnaire
{
    public class SelectableForm
    {
        public int FormTypeId { get; set; }

        public string FormTypeName { get; set; }
        
        public string FormTypeAbbreviation { get; set; }
        
        public int FormTypeType { get; set; }
        
        public int Position { get; set; }

        public FormState State { get; set; }
    }
}

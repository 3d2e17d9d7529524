/*
 * Plain data holder for a form type: name, abbreviation, numeric type and id.
 */
using System;

namespace AlsaNix.Core.Services.Questionnaire
{
    public class FormType
    {
        public string Name { get; set; }
        public string Abbreviation { get; set; }
        public int Type { get; set; }
        public int Id { get; set; }
    }
}

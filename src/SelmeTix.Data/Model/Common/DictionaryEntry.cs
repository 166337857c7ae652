/*
 * Dictionary record: an edited entity, with audit and deletion fields, plus a name of up to 100
 * characters.
 */
using System.ComponentModel.DataAnnotations;

namespace SelmeTix.Data.Model.Common
{
    public class DictionaryEntry : BaseEditedEntity, IDictionaryEntity
    {
        [StringLength(100), Display(Name = "Наименование")]
        public string Name { get; set; }
    }
}

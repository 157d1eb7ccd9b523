using System;

namespace NewsExchangeCommon.Models
{
    /// <summary>
    /// Id is int while ELTATIAAlertDTO.id is long, so copying between them needs a narrowing cast.
    /// </summary>
    public class EltatiaAlerts
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public string Link { get; set; }
        public DateTime DateCreation { get; set; }
        public DateTime DateModification { get; set; }
        public string AuthorCreationId { get; set; }
        public string AuthorModificationId { get; set; }
        public int PresetId { get; set; }
        public string Type { get; set; }
        public string UseFirstName { get; set; }
        public string UseLastName { get; set; }
    }
}

/*
 * Links a family member to the person they relate to, storing both an id and a full name for each.
 * It also carries the relation's description, custody, and flags for journal/document access and
 * booking access.
 */
namespace Core.DomainModels
{
    public class PersonFamilyRelation
    {
        public int Id { get; set; }
        public string RelatedToFullName { get; set; }
        public int RelatedToId { get; set; }
        public string FamilyMemberFullName { get; set; }
        public int FamilyMemberId { get; set; }
        public string FamilyTypeDescription { get; set; }
        public bool HasCustody { get; set; }
        public bool AllowAccessToJournalAndDocuments { get; set; }
        /// <summary>
        /// Person has its own BorgerBookingAccess flag; this one is per relation.
        /// </summary>
        public bool BorgerBookingAccess { get; set; }
    }
}

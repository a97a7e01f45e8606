using System;

namespace Core.DomainModels
{
    /// <summary>
    /// ReadTime stays null until read information is known, so null does not mean unread.
    /// </summary>
    public class JournalEntry
    {
        public int Id { get; set; }
        public DateTime Created { get; set; }
        public string StaffInitials { get; set; }
        public string StaffName { get; set; }
        public string StaffPosition { get; set; }
        public string Text { get; set; }

        /// <summary>
        /// We have no way of knowing whether the person professional has read the entry or not.
        /// About the only thing we can do is check if the attached file has been downloaded or not.
        /// This property is for storing that info if / when it becomes available.
        /// </summary>
        public DateTime? ReadTime { get; set; }
    }
}

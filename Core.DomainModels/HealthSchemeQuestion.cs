namespace Core.DomainModels
{
    /// <summary>
    /// An unanswered question keeps Answer null, so the null case must stay distinct from false.
    /// </summary>
    public class HealthSchemeQuestion
    {
        public long Id { get; set; }

        public string Text { get; set; }

        public long Priority { get; set; }

        public bool Active { get; set; }

        public string Medication { get; set; }

        public string Note { get; set; }

        /// <summary>
        /// Den kan godt være null, for så er spørgsmålet ikke blevet udfyldt endnu.
        /// Se også:
        /// Sundhedsskema - Spørgeskema Datamodel og Webservice.pdf,
        /// afsnit 6.2.2. Spørgeskema ændringer
        /// og
        /// Sundhedsskema - Spørgeskema Webservices 19-02-2016.pdf, 
        /// afsnit JSON Exemple
        /// hvor der bliver brugt "WSCHUDQ_Answer":null som eksempel på et ubesvaret spørgsmål
        /// </summary>
        public bool? Answer { get; set; }

        /// <summary>
        /// Marks an answer as confidential, in addition to the answer itself.
        /// </summary>
        public bool Confidential { get; set; }
    }
}

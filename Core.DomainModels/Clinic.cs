/*
 * Plain data for a clinic: id, name, address and telephone.
 */
namespace Core.DomainModels
{
    public class Clinic
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string Telephone { get; set; }
    }
}

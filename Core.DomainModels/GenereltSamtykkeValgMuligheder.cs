/*
 * Consent choice values; IkkeValgt is zero, so it is the default for unset fields.
 */
namespace Core.DomainModels
{
    public enum GenereltSamtykkeValgMuligheder
    {
        IkkeValgt,
        ValgA,
        ValgBC,
        ValgB,
        ValgC,
        ValgD
    }
}

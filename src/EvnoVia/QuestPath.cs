/*
 * Quest paths A to D, with Unknown as the default zero value.
 */
namespace EvnoVia
{
    public enum QuestPath
    {
        Unknown,
        A,
        B,
        C,
        D
    }
}

/*
 * Nine message bottle themes: love and loss, nature, mystery, ancestral spirits and five faiths.
 */
namespace EvnoVia
{
    public enum MessageBottleType
    {
        LoveAndLoss,
        Nature,
        GreatMystery,
        AncestralSpirits,
        Buddhist,
        Islamic,
        Christian,
        Hindu,
        Jewish
    }
}

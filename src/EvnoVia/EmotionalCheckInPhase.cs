/*
 * Check-in phases: from not started, through welcome, word choice and slider, to summary.
 */
namespace EvnoVia
{
    public enum EmotionalCheckInPhase
    {
        NotStarted,
        Welcome,
        ChooseWords,
        OkaynessSlider,
        Summary
    }
}

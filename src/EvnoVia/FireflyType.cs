/*
 * Eleven firefly kinds, each named after a feeling, such as angry, sad or positive.
 */
namespace EvnoVia
{
    public enum FireflyType
    {
        Angry,
        Sad,
        Guilty,
        Lonely,
        Numb,
        Positive,
        Confused,
        Afraid,
        Overwhelmed,   
        Shock,  
        Despair
    }
}

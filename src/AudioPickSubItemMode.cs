/// <summary>
/// Lists nine modes for choosing among sub-items: disabled, random, sequence and simultaneous
/// variants.
/// </summary>
public enum AudioPickSubItemMode
{
    Disabled,
    Random,
    RandomNotSameTwice,
    Sequence,
    SequenceWithRandomStart,
    AllSimultaneously,
    TwoSimultaneously,
    StartLoopSequenceWithFirst,
    RandomNotSameTwiceOddsEvens
}

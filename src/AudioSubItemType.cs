/// <summary>
/// Says whether a sub-item refers to an audio clip or another item.
/// </summary>
public enum AudioSubItemType
{
    Clip,
    Item
}

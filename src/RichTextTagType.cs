/// <summary>
/// The three rich text tag forms: opening, self-closing and closing.
/// </summary>
public enum RichTextTagType
{
    Opening,
    SelfClosing,
    Closing
}

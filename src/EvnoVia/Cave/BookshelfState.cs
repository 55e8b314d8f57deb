/*
 * Three bookshelf view states: closed, a story preview, or story details.
 */
namespace EvnoVia.Cave
{
    public enum BookshelfState
    {
        Closed,
        Preview,
        Details
    }
}

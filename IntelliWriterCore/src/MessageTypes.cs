/*
 * Message identifiers, cast to int when handlers are registered or messages are queued.
 */
namespace IntelliWriter.Core
{
    public enum MessageTypes
    {
        ChangeToEditScreen,
        KeyDown,
        KeyUp
    }
}

/*
 * Contract for storing text and reading it back, each returning whether it worked.
 */
namespace IntelliWriter.Core
{
    public interface ISaveOpenHandler
    {
        bool Save(string text);
        bool Open(out string text);
    }
}

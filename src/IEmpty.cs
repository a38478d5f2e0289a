/*
 * Contract for model types that can report holding no content.
 */
namespace MHW.Mod
{
    public interface IEmpty
    {
        bool IsEmpty();
    }
}

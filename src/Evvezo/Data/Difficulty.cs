/*
 * Difficulty levels NoteGeneration.LoadFileContent accepts when reading a track's notes.
 */
namespace Evvezo.Data
{
    public enum Difficulty
    {
        NORMAL
    }
}

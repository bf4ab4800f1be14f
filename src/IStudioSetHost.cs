/*
 * Declares, as an interface only, the studio-set operations a host supplies: checking the
 * connection, selecting by number, reading, naming and saving studio sets, and refreshing parts.
 */
namespace MidiControl
{
    public interface IStudioSetHost
    {
        string CheckStudioSetConnection();
        void SelectStudioSet(int number);
        string SetCurrentStudioSetName(string name);
        string ReadCurrentStudioSetName();
        string GetStudioSetName(int number);
        void UpdateStudioSetName(int number, string name);
        void SaveUserStudioSets(int firstStudioSet, UserStudioSet[] sets);
        string GetKnownStudioSetName(int number);
        string ReadStudioSetNames(int first, int count);
        void RefreshParts();
    }
}

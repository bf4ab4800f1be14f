namespace MidiControl
{
    /// <summary>One of the 8 user Studio Set slots: whether it is in use, and its name.</summary>
    public class UserStudioSet
    {
        public bool Defined;
        public string Name = "";
    }
}

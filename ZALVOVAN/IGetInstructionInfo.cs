namespace ZALVOVAN
{
    /// <summary>
    /// One parsed instruction: its machine code in hex, its canonical text (words joined with
    /// tabs) and its step count.
    /// </summary>
    public interface IGetInstructionInfo
    {
        string GetCode();
        string GetString();
        int GetSteps();
    }
}

namespace ralmelio.data
{
    /// <summary>
    /// Single-member contract: each implementer supplies its own command fragment as a string.
    /// </summary>
    public interface ICommandFragmentGenerator
    {
        string GenerateCommandFragment();
    }
}
